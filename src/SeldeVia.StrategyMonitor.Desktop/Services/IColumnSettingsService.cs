namespace SeldeVia.StrategyMonitor.Desktop.Services;

/// <summary>
/// Persists and loads the set of visible strategy column keys.
/// </summary>
public interface IColumnSettingsService
{
    /// <summary>Loads the set of visible column keys.</summary>
    IReadOnlySet<string> LoadVisibleKeys();

    /// <summary>Persists the set of visible column keys.</summary>
    void SaveVisibleKeys(IEnumerable<string> keys);
}
