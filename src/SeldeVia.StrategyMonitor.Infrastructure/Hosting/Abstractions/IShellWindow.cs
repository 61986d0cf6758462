namespace SeldeVia.StrategyMonitor.Infrastructure.Hosting.Abstractions;

/// <summary>
/// 殼層(主)視窗:WPF 應用程式啟動後由主機顯示。
/// </summary>
public interface IShellWindow
{
    void Show();
}
