/*
 * Login window that takes its DataContext and title from the injected LoginViewModel and, when
 * closed, may shut the application down.
 */
using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using Microsoft.Extensions.Configuration;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Views;

public partial class LoginWindow : Window
{
    public LoginWindow(LoginViewModel viewModel, IConfiguration configuration)
    {
        InitializeComponent();

        DataContext = viewModel;

        Title = viewModel.WindowTitle;
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);

        // Shuts down only when Application.Current.Windows holds exactly one window at close time.
        if (Application.Current.Windows.Count == 1)
            Application.Current.Shutdown();
    }
}
