/*
 * Checks for and applies application updates through Squirrel's UpdateManager at the distribution
 * URL, returning each outcome as a Result instead of letting exceptions escape. Each call creates
 * and disposes its own manager, so calls share only the URL. Both calls report NotInstalled when
 * the app is not running from a Squirrel install.
 */
using SeldeVia.SharedKernel;
using SeldeVia.StrategyMonitor.Modules;
using SeldeVia.SharedKernel.Monads;
using Squirrel;
using Squirrel.Sources;

namespace SeldeVia.StrategyMonitor.Updates;

internal sealed class SquirrelUpdateService : IUpdateService
{
    public SquirrelUpdateService(string distributionUrl)
    {
        this.DistributionUrl = distributionUrl;
    }

    internal string DistributionUrl { get; private init; }

    public async Task<Result<ReleaseInfo>> GetReleaseInfoAsync(CancellationToken cancellationToken = default)
    {
        using var updateManager = new UpdateManager(this.DistributionUrl);
        if (!updateManager.IsInstalledApp)
        {
            return Result<ReleaseInfo>.Failure(UpdateErrors.NotInstalled);
        }

        try
        {
            var updateInfo = await updateManager.CheckForUpdate();
            // Reports the highest pending version. With none pending it falls back to 0.0.0, so
            // HasNewRelease must be checked before the version is trusted.
            var newReleaseVersion = updateInfo.ReleasesToApply
                .OrderByDescending(r => r.Version)
                .FirstOrDefault()?.Version;
            return Result<ReleaseInfo>.With(new ReleaseInfo
            {
                HasNewRelease = updateInfo.ReleasesToApply.Any(),
                ReleaseVersion = newReleaseVersion?.Version ?? new Version(0, 0, 0),
            });
        }
        catch (Exception ex)
        {
            return Result<ReleaseInfo>.Failure(Error.Unexpected(ex.Message));
        }
    }

    public async Task<Result> UpdateAsync(CancellationToken cancellationToken = default)
    {
        using var updateManager = new UpdateManager(this.DistributionUrl);
        if (!updateManager.IsInstalledApp)
        {
            return Result.Failure(UpdateErrors.NotInstalled);
        }

        try
        {
            var updateRef = await updateManager.UpdateApp();
            // A null entry means UpdateApp applied nothing, so the restart is skipped.
            if (updateRef == null)
            {
                return Result.Failure(UpdateErrors.NoUpdates);
            }
            UpdateManager.RestartApp();
            return Result.Success;
        }
        catch (Exception ex)
        {
            return Result.Failure(Error.Unexpected(ex.Message));
        }
    }
}
