/*
 * Declares an update flow: CheckForUpdatesAsync yields an UpdateInfo, DownloadAsync fetches it
 * with optional integer progress, and ApplyAndExit applies that same UpdateInfo.
 */
namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Updates;

/// <summary>
/// Checks for, downloads, and applies client application updates.
/// </summary>
public interface IUpdateService
{
    string CurrentVersion { get; }

    bool IsInstalled { get; }

    bool HasPendingRestart { get; }

    /// <summary>
    /// The UpdateInfo returned here is what DownloadAsync and ApplyAndExit take.
    /// </summary>
    Task<UpdateInfo> CheckForUpdatesAsync(
        CancellationToken cancellationToken = default);

    Task DownloadAsync(
        UpdateInfo info,
        IProgress<int>? progress = null,
        CancellationToken cancellationToken = default);

    void ApplyAndExit(
        UpdateInfo info,
        string[]? restartArgs = null);

    /// <summary>
    /// Unlike ApplyAndExit, this takes no UpdateInfo; restartArgs are optional in both.
    /// </summary>
    void ApplyPendingAndExit(string[]? restartArgs = null);
}
