using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Pages;
using System.Windows.Controls;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Pages;

public sealed partial class SettingsPage : Page
{
    public SettingsPage(SettingsPageViewModel viewModel)
    {
        DataContext = viewModel;

        InitializeComponent();
    }

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        if (DataContext is not IViewModel viewModel)
            return;

        // Reads the current theme and follows later theme changes.
        await viewModel.InitializeAsyncCommand.ExecuteAsync(null);
    }
}
