using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Infrastructure.Updates.Probing;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Updates;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace SeldeVia.StrategyMonitor.Infrastructure.Updates.Hosting;

/// <summary>
/// 啟動後檢查一次更新:發行位址可達且有較新版本時送出 <see cref="UpdateAvailableMessage"/>。
/// </summary>
public sealed class UpdateCheckService : BackgroundService
{
    private readonly INetworkProbe _probe;
    private readonly IUpdateService _updates;
    private readonly IMessenger _messenger;
    private readonly UpdateOptions _options;
    private readonly IHostApplicationLifetime _lifetime;
    private readonly ILogger<UpdateCheckService> _logger;

    public UpdateCheckService(
        INetworkProbe probe,
        IUpdateService updates,
        IMessenger messenger,
        IOptions<UpdateOptions> options,
        IHostApplicationLifetime lifetime,
        ILogger<UpdateCheckService> logger)
    {
        _probe = probe;
        _updates = updates;
        _messenger = messenger;
        _options = options.Value;
        _lifetime = lifetime;
        _logger = logger;
    }

    /// <summary>
    /// 回傳是否送出了 <see cref="UpdateAvailableMessage"/>。失敗只記錄,不拋出。
    /// </summary>
    public async Task<bool> CheckAsync(CancellationToken cancellationToken = default)
    {
        if (!Uri.TryCreate(_options.DistributionUrl, UriKind.Absolute, out var url) || !_updates.IsInstalled)
        {
            _logger.LogInformation("未設定發行位址或非安裝版,略過更新檢查。");
            return false;
        }

        if (!await _probe.IsReachableAsync(url, cancellationToken).ConfigureAwait(false))
        {
            _logger.LogInformation("發行位址 {Url} 無法連線,略過更新檢查。", url);
            return false;
        }

        try
        {
            var info = await _updates.CheckForUpdatesAsync(cancellationToken).ConfigureAwait(false);
            if (!IsNewer(info.LatestVersion, info.CurrentVersion))
            {
                return false;
            }

            _logger.LogInformation("發現新版本 {Latest}(目前 {Current})。", info.LatestVersion, info.CurrentVersion);
            _messenger.Send(new UpdateAvailableMessage(info));
            return true;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "檢查更新失敗。");
            return false;
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // 等所有服務(含殼層視窗)啟動完成,訊息才有接收者。
        var started = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        using (_lifetime.ApplicationStarted.Register(() => started.TrySetResult()))
        {
            await started.Task.WaitAsync(stoppingToken).ConfigureAwait(false);
        }

        await CheckAsync(stoppingToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 版本以 Version 比較(忽略 -prerelease/+metadata);無法解析時,不同即視為較新。
    /// </summary>
    private static bool IsNewer(string latest, string current)
        => Version.TryParse(latest.Split('-', '+')[0], out var latestVersion) && Version.TryParse(current.Split('-', '+')[0], out var currentVersion)
            ? latestVersion > currentVersion
            : !string.IsNullOrWhiteSpace(latest) && !string.Equals(latest, current, StringComparison.OrdinalIgnoreCase);
}
