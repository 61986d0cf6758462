using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Modules;
using Velopack;
using UpdateInfo = SeldeVia.StrategyMonitor.Modules.Abstractions.Updates.UpdateInfo;

#nullable enable
namespace SeldeVia.StrategyMonitor.Updates;

/// <summary>
/// Each method creates its own UpdateManager from DistributionUrl and reports every exception as a
/// failed Result instead of throwing. The members of the newer
/// <see cref="Modules.Abstractions.Updates.IUpdateService"/> let Velopack's own exceptions through
/// (their callers catch them), except where noted.
/// </summary>
internal sealed class VelopackUpdateService(string distributionUrl) : IUpdateService, Modules.Abstractions.Updates.IUpdateService
{
    /// <summary>最近一次檢查到的版本(Velopack 下載時需要原物件)</summary>
    private Velopack.UpdateInfo? _latest;

    internal string DistributionUrl { get; private init; } = distributionUrl;

    /// <summary>開發模式(未安裝)時為空字串</summary>
    public string CurrentVersion => new UpdateManager(DistributionUrl).CurrentVersion?.ToString() ?? string.Empty;

    public bool IsInstalled => new UpdateManager(DistributionUrl).IsInstalled;

    public bool HasPendingRestart => new UpdateManager(DistributionUrl).UpdatePendingRestart is not null;

    /// <summary>
    /// With no newer release the latest version is the current one. Outside an installed copy
    /// Velopack refuses to check and throws.
    /// </summary>
    public async Task<UpdateInfo> CheckForUpdatesAsync(CancellationToken cancellationToken = default)
    {
        _latest = await new UpdateManager(DistributionUrl).CheckForUpdatesAsync();
        return _latest is null
            ? new UpdateInfo(CurrentVersion, CurrentVersion, string.Empty, 0, new Uri(DistributionUrl, UriKind.RelativeOrAbsolute))
            : ToUpdateInfo(_latest, CurrentVersion, DistributionUrl);
    }

    internal static UpdateInfo ToUpdateInfo(Velopack.UpdateInfo release, string currentVersion, string distributionUrl) => new(
        currentVersion,
        release.TargetFullRelease.Version.ToString(),
        release.TargetFullRelease.NotesMarkdown ?? string.Empty,
        release.TargetFullRelease.Size,
        new Uri(distributionUrl, UriKind.RelativeOrAbsolute));

    public async Task DownloadAsync(UpdateInfo info, IProgress<int>? progress = null, CancellationToken cancellationToken = default)
    {
        var updateManager = new UpdateManager(DistributionUrl);
        // Velopack 需要檢查時取得的原物件;尚未檢查過則重新檢查(未安裝時 Velopack 會拒絕)
        var release = _latest ?? await updateManager.CheckForUpdatesAsync()
            ?? throw new InvalidOperationException(UpdateErrors.NoUpdates.Message);
        await updateManager.DownloadUpdatesAsync(release, progress is null ? null : progress.Report, cancellationToken);
    }

    /// <summary>
    /// Applies the downloaded release and restarts; outside an installed copy Velopack throws
    /// because it finds no updater.
    /// </summary>
    public void ApplyAndExit(UpdateInfo info, string[]? restartArgs = null) =>
        new UpdateManager(DistributionUrl).ApplyUpdatesAndRestart(_latest?.TargetFullRelease, restartArgs);

    /// <summary>
    /// Does nothing when no downloaded update waits, so a call outside an installed copy never
    /// throws.
    /// </summary>
    public void ApplyPendingAndExit(string[]? restartArgs = null)
    {
        var updateManager = new UpdateManager(DistributionUrl);
        var pending = updateManager.UpdatePendingRestart;
        if (pending is not null)
        {
            updateManager.ApplyUpdatesAndRestart(pending, restartArgs);
        }
    }

    public async Task<Result<ReleaseInfo>> CheckNewReleaseAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            var updateManager = new UpdateManager(DistributionUrl);
            // 檢查更新
            var updateInfo = await updateManager.CheckForUpdatesAsync();
            // No newer release counts as success with ReleaseInfo.Empty, while
            // DownloadReleaseAsync reports the same case as a failure.
            if (updateInfo is null)
            {
                return Result<ReleaseInfo>.With(ReleaseInfo.Empty);
            }

            // Only reports the release; DownloadReleaseAsync and ApplyRelease download and apply it.
            return Result<ReleaseInfo>.With(new ReleaseInfo { HasNewVersion = true, UpdateInfo = updateInfo });
        }
        catch (Exception ex)
        {
            return Result<ReleaseInfo>.Failure(Error.Unexpected("非預期的檢查更新失敗! " + ex.Message));
        }
    }

    public async Task<Result<VelopackAsset>> DownloadReleaseAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            var updateManager = new UpdateManager(DistributionUrl);
            // 檢查更新
            var updateInfo = await updateManager.CheckForUpdatesAsync();
            if (updateInfo is null)
            {
                return Result<VelopackAsset>.Failure(Error.Invalid("更新失敗! 無可用的更新"));
            }
            // Cancellation throws here and is caught below, so it comes back as an Unexpected
            // failure.
            await updateManager.DownloadUpdatesAsync(updateInfo, null, cancellationToken);
            // The returned asset is the one ApplyRelease expects to receive.
            return Result<VelopackAsset>.With(updateInfo.TargetFullRelease);
        }
        catch (Exception ex)
        {
            return Result<VelopackAsset>.Failure(Error.Unexpected("非預期的更新失敗! " + ex.Message));
        }
    }

    public Result ApplyRelease(VelopackAsset asset)
    {
        try
        {
            var updateManager = new UpdateManager(DistributionUrl);
            updateManager.ApplyUpdatesAndRestart(asset);
            return Result.Success;
        }
        catch (Exception ex)
        {
            return Result.Failure(Error.Unexpected("非預期的應用更新失敗! " + ex.Message));
        }
    }
}
