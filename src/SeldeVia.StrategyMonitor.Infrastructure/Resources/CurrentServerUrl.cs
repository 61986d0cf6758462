using SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;

namespace SeldeVia.StrategyMonitor.Infrastructure.Resources;

/// <summary>
/// 本次工作階段目前使用的 Strategy Center 位址(登入成功的伺服器)。
/// </summary>
public sealed class CurrentServerUrl : ICurrentServerUrl
{
    private volatile string? _current;

    public string? Current => _current;

    public void SetCurrent(string url)
    {
        ArgumentNullException.ThrowIfNull(url);
        _current = url;
    }
}
