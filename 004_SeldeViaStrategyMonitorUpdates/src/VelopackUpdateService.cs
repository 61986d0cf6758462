using SeldeVia.SharedKernel;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Modules;
using Velopack;

#nullable enable
namespace SeldeVia.StrategyMonitor.Updates;

/// <summary>
/// Each method creates its own UpdateManager from DistributionUrl and reports every exception as a
/// failed Result instead of throwing.
/// </summary>
internal sealed class VelopackUpdateService(string distributionUrl) : IUpdateService
{
    internal string DistributionUrl { get; private init; } = distributionUrl;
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

            // 自動下載
            await updateManager.DownloadUpdatesAsync(updateInfo);
            // 應用更新（會重新啟動應用程式）
            updateManager.ApplyUpdatesAndRestart(updateInfo);
            var _ = updateInfo.TargetFullRelease; // 最新版本的檔案資訊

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
