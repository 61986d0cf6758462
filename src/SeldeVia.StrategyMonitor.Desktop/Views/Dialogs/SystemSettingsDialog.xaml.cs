/*
 * Hosts the system settings view model, closing the window when it raises Closed and running its
 * InitializeAsyncCommand once the window is initialized.
 */
using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;

public sealed partial class SystemSettingsDialog : Window
{
    public SystemSettingsDialog(SystemSettingsViewModel viewModel)
    {
        viewModel.Closed += Close;

        // Set before InitializeComponent, which raises OnInitialized, so the IViewModel check
        // below already sees it.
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
