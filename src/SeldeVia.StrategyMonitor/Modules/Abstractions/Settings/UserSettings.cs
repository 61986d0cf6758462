/*
 * Immutable user preferences. By default the theme follows the system, closing minimizes to the
 * tray, and top-most is off.
 */
namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;

public sealed record UserSettings
{
    /// <summary>
    /// Single shared instance that holds these defaults; init-only properties keep it from being
    /// changed.
    /// </summary>
    public static UserSettings Default { get; } = new();

    public string? UserName { get; init; }

    public string? StrategyCenterUrl { get; init; }

    public SettingsTheme Theme { get; init; } = SettingsTheme.System;

    public bool MinimizeToTrayOnClose { get; init; } = true;

    public bool EnableTopMost { get; init; }
}
