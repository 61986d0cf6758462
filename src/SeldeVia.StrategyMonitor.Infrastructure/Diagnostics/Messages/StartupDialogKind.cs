namespace SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;

/// <summary>
/// Selects which startup dialog to present.
/// </summary>
public enum StartupDialogKind
{
    /// <summary>
    /// First run on this machine.
    /// </summary>
    InstallSuccess,

    /// <summary>
    /// First run after the application was updated.
    /// </summary>
    AfterUpdate
}
