namespace SeldeVia.StrategyMonitor.Desktop.Startup;

/// <summary>
/// Coordinates startup dialogs so update availability and release notes are
/// shown in a deterministic sequence instead of competing at application launch.
/// </summary>
public interface IStartupDialogCoordinator
{
    /// <summary>
    /// Shows any pending startup dialogs in sequence.
    /// </summary>
    Task ShowPendingDialogsAsync();
}
