/*
 * Checks MultiChartsSymbolMapper.ToSymbol over each symbol format, with the bool passed as root,
 * and the custom mapping files that feed it. The second test uses the key-value file in the
 * settings folder and a JSON file under the home, both inside the temporary home, and waits for
 * the mapper to reload after each write. The last test drives
 * CustomSymbolMappingStrategy.KeyValueFile directly.
 */
namespace SeldeVia.StrategyMonitor.Storage.Local.Tests;

[Collection(UserFolders.Name)]
public sealed class SymbolMappingTests
{
    [Theory]
    [InlineData("2330.TWS", false, "2330")]              // Touchance 現貨
    [InlineData("@BSD Jun25 00 @", true, "BSD")]         // Touchance 期貨
    [InlineData("@BSD Jun25 00 @", false, "@BSD Jun25 00 @")]
    [InlineData("TWF.FITX HOT", true, "TX")]             // Touchance 熱門月
    [InlineData("TWF.FIMTX HOT", false, "MTX-1")]
    [InlineData("@@C10FC @", true, "C10FC @")]           // K-Way
    [InlineData("TXF1", false, "TX-1")]                  // K-Way 近月
    [InlineData("NQ1", true, "NQ")]
    [InlineData("AAPL", false, "AAPL")]                  // 無對應格式
    public void Each_symbol_format_maps_through_its_strategy(string symbol, bool root, string expected)
    {
        // ToSymbol is static, so all tests in this collection share one mapper and its loaded
        // tables.
        Assert.Equal(expected, MultiChartsSymbolMapper.ToSymbol(symbol, root));
    }

    [Fact]
    public async Task The_custom_mapping_files_are_created_when_missing_and_reloaded_when_written()
    {
        // With no custom entry these fall to the other rules. The first call also creates the
        // key-value file, whose text starts with "# ".
        Assert.Equal("ZZF", MultiChartsSymbolMapper.ToSymbol("ZZF2", true));
        Assert.Equal("CLZ", MultiChartsSymbolMapper.ToSymbol("CLZ25", true));
        var keyValueFile = Path.Combine(UserFolders.SettingsFolder, "symbol-mapping.txt");
        Assert.StartsWith("# ", File.ReadAllText(keyValueFile));

        // The file now holds only ZZF2=ZZ, so root false gives ZZ-1 and the key matches regardless
        // of case, as zzf2 shows.
        File.WriteAllText(keyValueFile, "ZZF2=ZZ\n");
        var jsonFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".melderia", "symbol-mapping.json");
        // The JSON entry's raw symbol clz makes CLZ25 map to CL.
        File.WriteAllText(jsonFile, """{"SymbolMappings":[{"RawSymbol":"clz","Symbol":"CL"}]}""");

        await UserFolders.Until(() => MultiChartsSymbolMapper.ToSymbol("ZZF2", false) == "ZZ-1");
        Assert.Equal("ZZ", MultiChartsSymbolMapper.ToSymbol("zzf2", true));
        await UserFolders.Until(() => MultiChartsSymbolMapper.ToSymbol("CLZ25", true) == "CL");

        // Written while an editor still holds it open: the table stays as it was.
        using (var editor = new FileStream(jsonFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            editor.SetLength(0);
            editor.Write("""{"SymbolMappings":[]}"""u8);
            editor.Flush();
            await Task.Delay(1000);
        }
        Assert.Equal("CL", MultiChartsSymbolMapper.ToSymbol("CLZ25", true));
    }

    [Fact]
    public async Task The_key_value_file_keeps_only_well_formed_lines_and_follows_the_file()
    {
        // The folder does not exist; the strategy must still construct and handle nothing.
        var folder = Path.Combine(Directory.GetCurrentDirectory(), "missing-mapping-folder");
        var path = Path.Combine(folder, "map.txt");
        using (var sample = new CustomSymbolMappingStrategy.KeyValueFile(path))
        {
            Assert.False(sample.CanHandle("TXF1"));
        }

        // Only two keys survive. The comment, blank, empty-key, empty-value and no-equals lines
        // are dropped. " TXF1 = TX " is trimmed. mxf1 repeats MXF1 regardless of case and the
        // later value, MTX, wins, giving MTX-1 with root false.
        File.WriteAllLines(path, ["# A=B", "", "=X", "Y=", "noequals", " TXF1 = TX ", "MXF1=M", "mxf1=MTX"]);
        using var strategy = new CustomSymbolMappingStrategy.KeyValueFile(path);

        Assert.Equal(["TX", "MTX-1"], new[] { strategy.Map("txf1", true), strategy.Map("MXF1", false) });
        Assert.False(strategy.CanHandle("A") || strategy.CanHandle("Y") || strategy.CanHandle("noequals"));

        // The rewrite replaces the whole table, so TXF1 must stop matching.
        File.WriteAllText(path, "GC1=GC\n");
        await UserFolders.Until(() => strategy.CanHandle("GC1") && !strategy.CanHandle("TXF1"));
    }
}
