/*
 * Describes a three-step update flow: check for a release, download its asset, then apply that
 * asset.
 */
using SeldeVia.SharedKernel.Monads;

namespace SeldeVia.StrategyMonitor.Modules;

public interface IUpdateService
{
    Task<Result<ReleaseInfo>> CheckNewReleaseAsync(CancellationToken cancellationToken = default);

    Task<Result<Velopack.VelopackAsset>> DownloadReleaseAsync(CancellationToken cancellationToken = default);

    Result ApplyRelease(Velopack.VelopackAsset updateInfo);
}
