using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using System.Windows.Controls;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Pages;

/// <summary>
/// 監控主控台。MainViewModel 是單一實體(由殼層先建立,才收得到登入訊息),此頁只顯示它。
/// </summary>
public sealed partial class HomePage : Page
{
    private readonly MainViewModel _viewModel;

    public HomePage(MainViewModel viewModel)
    {
        DataContext = _viewModel = viewModel;

        InitializeComponent();
    }

    /// <summary>
    /// LayoutUpdated fires often, so the flag is cleared after one scroll to avoid pinning the view
    /// to the bottom on every layout pass.
    /// </summary>
    private void LogConsole_LayoutUpdated(object sender, EventArgs e)
    {
        var items = _viewModel.Logs;

        if (!(_viewModel.ShouldAutoScroll && items.Count > 0)) return;

        LogConsole.ScrollIntoView(items[items.Count - 1]);

        _viewModel.ShouldAutoScroll = false;
    }
}
