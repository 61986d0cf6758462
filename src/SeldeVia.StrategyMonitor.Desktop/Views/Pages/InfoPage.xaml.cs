using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Pages;
using System.Windows.Controls;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Pages;

public sealed partial class InfoPage : Page
{
    public InfoPage(InfoPageViewModel viewModel)
    {
        DataContext = viewModel;

        InitializeComponent();
    }

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        if (DataContext is not IViewModel viewModel)
            return;

        await viewModel.InitializeAsyncCommand.ExecuteAsync(null);
    }
}
