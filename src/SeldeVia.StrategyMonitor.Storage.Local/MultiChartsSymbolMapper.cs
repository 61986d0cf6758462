namespace SeldeVia.StrategyMonitor.Storage.Local;

/// <summary>
/// Tries the strategies in list order and uses the first whose CanHandle matches; throws if none
/// match.
/// </summary>
public static class MultiChartsSymbolMapper
{
    private static readonly CustomSymbolMappingStrategy CustomMappingStrategy;

    private static readonly CustomSymbolMappingStrategy.KeyValueFile CustomMappingFileStrategy;

    private static readonly List<ISymbolMappingStrategy> MappingStrategies;

    static MultiChartsSymbolMapper()
    {
        CustomMappingStrategy = new CustomSymbolMappingStrategy();
        CustomMappingFileStrategy = new CustomSymbolMappingStrategy.KeyValueFile();
        // Order matters: the user's "key=value" mappings come first and take only the symbols they
        // list; the JSON prefix mapping accepts every symbol, so it stands after the formats.
        MappingStrategies =
        [
            CustomMappingFileStrategy,

            new Touchance4SpotSymbolMappingStrategy(),

            new TouchanceFutureSymbolMappingStrategy(),

            new TouchanceFutureSymbolMappingStrategy.HotContract(),

            new KWaySymbolMappingStrategy(),

            new KWaySymbolMappingStrategy.NearMonth(),

            new DefaultSymbolMappingStrategy(),

            CustomMappingStrategy,

            new DefaultSymbolMappingStrategy.PassThrough()
        ];

        // The custom strategies hold FileSystemWatchers, which are released when the process exits.
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            CustomMappingStrategy.Dispose();
            CustomMappingFileStrategy.Dispose();
        };
    }

    /// <summary>
    /// <para>
    /// Touchance 4.x SPOT 格式範例:
    /// '@ADAF25DF5PDM 2025/9/17 ADAU5PA @'
    /// @ADAG25DF5WPDM 2026/1/31 ADAZ5WPA @
    /// </para>
    /// <para>
    /// Touchance 4.x FUTURES 格式範例:
    /// '@BSD Jun25 00 @'
    /// '@BSD Jul25 00 @'
    /// '@BSD Sep25 00 @'
    /// </para>
    /// <para>
    /// Touchance 4.x Option 格式範例 選擇權:
    /// '@BSD106VAP @'
    /// </para>
    /// <para>
    /// K-Way 格式範例:
    /// '@@C10FC @'
    /// </para>
    /// </summary>
    /// <param name="touchanceSymbol"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static string ToSymbol(string touchanceSymbol, bool mapToSymbolRoot)
    {
        // '@BSD Jun25 00 @'
        // '@BSD Jul25 00 @'
        // '@BSD Sep25 00 @'
        // '@@C10FC @'
        // '@BSD106VAP @'
        foreach (ISymbolMappingStrategy strategy in MappingStrategies)
        {
            if (strategy.CanHandle(touchanceSymbol))
            {
                return strategy.Map(touchanceSymbol, mapToSymbolRoot);
            }
        }

        // Reached only if no strategy accepts the symbol.
        throw new InvalidOperationException("No matching symbol format found");
    }

    /// <summary>
    /// Forces the static constructor to run now, loading the custom mapping file and starting its
    /// watcher at startup instead of on first use.
    /// </summary>
    public static void Initialize()
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MultiChartsSymbolMapper).TypeHandle);
    }
}
