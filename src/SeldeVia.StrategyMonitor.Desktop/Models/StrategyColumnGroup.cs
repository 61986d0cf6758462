namespace SeldeVia.StrategyMonitor.Desktop.Models;

/// <summary>
/// Groups columns visually in the column manager panel.
/// </summary>
public enum StrategyColumnGroup
{
    /// <summary>
    /// This is the group a StrategyColumn gets when none is given.
    /// </summary>
    Identity,
    Monitoring,
    Configuration,
}
