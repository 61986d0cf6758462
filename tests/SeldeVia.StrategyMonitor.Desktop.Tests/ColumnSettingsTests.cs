/*
 * Tests the strategies table's column settings: the settings dialog loads its groups and columns
 * from StrategyColumnRegistry, persists the checked keys through ColumnSettingsService to the
 * columns file, and resets without saving; the service turns a hand-written file into a set of
 * known keys or the defaults; and the registry's keys, defaults and binding paths hold together.
 * The constructor deletes the columns file first, so each test starts with no saved choice.
 */
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Desktop.Services;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Pages;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Resources.Contracts;
using Microsoft.Extensions.Logging.Abstractions;

namespace SeldeVia.StrategyMonitor.Desktop.Tests;

/// <summary>
/// The strategies table's columns: the registry, the column settings file and the dialog that edits it.
/// </summary>
[Collection(UserFolders.Name)]
public sealed class ColumnSettingsTests
{
    /// <summary>
    /// A new service per call, so each load reads what is on disk rather than going through the
    /// instance the dialog was built with.
    /// </summary>
    private static ColumnSettingsService NewService() => new(NullLogger<ColumnSettingsService>.Instance);

    public ColumnSettingsTests()
    {
        // xUnit builds a new instance for every test, so this delete runs before each one.
        UserFolders.Remove(UserFolders.ColumnsFile);
    }

    [Fact]
    public void Dialog_loads_defaults_saves_the_toggled_columns_and_reset_checks_all_without_saving()
    {
        var dialog = new ColumnSettingsDialogViewModel(NullLogger<ColumnSettingsDialogViewModel>.Instance, NewService());

        dialog.Load();

        Assert.Equal(new[] { "識別", "監控", "設定" }, dialog.Groups.Select(g => g.GroupName));
        var columns = dialog.Groups.SelectMany(g => g.Columns).ToList();
        Assert.Equal(StrategyColumnRegistry.All.Select(c => c.Key), columns.Select(c => c.Key));
        // A column starts checked exactly when its key is among the defaults.
        Assert.All(columns, c => Assert.Equal(StrategyColumnRegistry.DefaultVisibleKeys.Contains(c.Key), c.IsVisible));

        columns.Single(c => c.Key == "Currency").IsVisible = true;
        columns.Single(c => c.Key == "SyncStatus").IsVisible = false;
        dialog.Persist();

        // Defaults minus SyncStatus plus Currency; compared as sets, so the order of keys in the
        // file does not matter.
        var expected = StrategyColumnRegistry.DefaultVisibleKeys.Except(["SyncStatus"]).Append("Currency").ToHashSet();
        Assert.True(expected.SetEquals(NewService().LoadVisibleKeys()));

        // Reset checks every column, including the Configuration group that the defaults leave
        // out, yet writes nothing: the file still holds the toggled set.
        dialog.ResetToDefaultCommand.Execute(null);
        Assert.All(columns, c => Assert.True(c.IsVisible));
        Assert.True(expected.SetEquals(NewService().LoadVisibleKeys()));
    }

    /// <summary>
    /// Unknown keys and duplicates are dropped; "VisibleKeys" and "name" still load as Name. An
    /// empty or null list, a null document or malformed JSON all give the defaults, written here as
    /// null.
    /// </summary>
    [Theory]
    [InlineData("{ \"visibleKeys\": [\"Name\", \"Bogus\", \"Currency\", \"Name\"] }", "Name,Currency")]
    [InlineData("{ \"VisibleKeys\": [\"Bogus\", \"name\"] }", "Name")]
    [InlineData("{ \"visibleKeys\": [] }", null)]
    [InlineData("{ \"visibleKeys\": null }", null)]
    [InlineData("null", null)]
    [InlineData("{ broken", null)]
    public void Saved_file_drops_unknown_keys_and_falls_back_to_defaults(string json, string? expected)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(UserFolders.ColumnsFile)!);
        File.WriteAllText(UserFolders.ColumnsFile, json);

        var keys = NewService().LoadVisibleKeys();

        Assert.True((expected?.Split(',') ?? StrategyColumnRegistry.DefaultVisibleKeys.AsEnumerable()).ToHashSet().SetEquals(keys));
    }

    [Fact]
    public void Registry_keys_are_unique_defaults_leave_out_configuration_and_every_column_binds_a_row_property()
    {
        var all = StrategyColumnRegistry.All;

        Assert.Equal(all.Count, all.Select(c => c.Key).Distinct(StringComparer.Ordinal).Count());
        // The defaults are exactly the keys outside the Configuration group.
        Assert.True(all.Where(c => c.Group != StrategyColumnGroup.Configuration).Select(c => c.Key).ToHashSet()
            .SetEquals(StrategyColumnRegistry.DefaultVisibleKeys));
        // FindByKey matches case-sensitively, unlike the file loader above, which accepted "name".
        Assert.Null(StrategyColumnRegistry.FindByKey("name"));

        // The strategies page binds each column's path on a row built from the server's strategy.
        var row = new StrategyRowViewModel(new StrategyResponse { Id = 3, Name = "Breakout", BarType = "Minutes", Currency = "TWD" });
        // Each BindingPath must name a property of the row type directly; a dotted path would fail
        // GetProperty.
        Assert.All(all, c => Assert.NotNull(typeof(StrategyRowViewModel).GetProperty(c.BindingPath)));
        // A row built from a bare response starts UnSynced, since no local position is known yet.
        Assert.Equal((3, "Breakout", StrategySyncStatus.UnSynced), (row.Id, row.Name, row.SyncStatus));
    }
}
