using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Identity;
using System.Windows.Controls;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Pages;

public sealed partial class SignInPage : Page
{
    public SignInPage(SignInViewModel viewModel)
    {
        // DataContext is set before InitializeComponent so bindings see the view model at once.
        DataContext = viewModel;

        InitializeComponent();
    }

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        if (DataContext is not IViewModel viewModel)
            return;

        // Fills the server list and the saved account before the user types.
        await viewModel.InitializeAsyncCommand.ExecuteAsync(null);
    }
}
