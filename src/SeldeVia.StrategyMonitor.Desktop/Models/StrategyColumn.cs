namespace SeldeVia.StrategyMonitor.Desktop.Models;

/// <summary>
/// Defines a single column's metadata for the strategy DataGrid.
/// </summary>
/// <param name="Key">Unique identifier for the column (used as settings key).</param>
/// <param name="Header">Display header text shown in the column header.</param>
/// <param name="BindingPath">The WPF binding path to the StrategyRowViewModel property.</param>
/// <param name="DefaultWidth">Default column width in pixels.</param>
/// <param name="StringFormat">Optional string format for the binding (e.g. "{0:F2}").</param>
/// <param name="TargetNullValue">Optional null fallback display string.</param>
/// <param name="Group">Visual group this column belongs to.</param>
public sealed record StrategyColumn(
    string Key,
    string Header,
    string BindingPath,
    double DefaultWidth,
    string? StringFormat = null,
    string? TargetNullValue = null,
    StrategyColumnGroup Group = StrategyColumnGroup.Identity);
