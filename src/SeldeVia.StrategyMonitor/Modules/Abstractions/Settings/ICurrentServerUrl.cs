/*
 * Exposes the server URL in use, which may be null, with a setter to replace it.
 */
namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;

public interface ICurrentServerUrl
{
    string? Current { get; }

    void SetCurrent(string url);
}
