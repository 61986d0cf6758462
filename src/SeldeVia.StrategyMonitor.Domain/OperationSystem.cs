namespace SeldeVia.StrategyMonitor.Domain;

/// <summary>
/// The operating system a monitor runs on.
/// </summary>
public enum OperationSystem
{
    Windows,
    Linux,
    MacOS,
}
