/*
 * Holds an update check's outcome: a new-version flag plus optional update details.
 */
using Velopack;

namespace SeldeVia.StrategyMonitor.Modules;

public sealed record ReleaseInfo
{
    /// <summary>
    /// Shared instance with no new version and no update details.
    /// </summary>
    public static readonly ReleaseInfo Empty = new()
    {
        HasNewVersion = false,
        UpdateInfo = null
    };

    public required bool HasNewVersion { get; init; }

    public required UpdateInfo? UpdateInfo { get; init; }
}
