/*
 * Main window sized to 80% of the primary screen and bound to MainViewModel. The login view
 * model's LoginSuccess event sets the title with the user account and version numbers; closing
 * awaits the view model's connection close before shutdown, and the log list scrolls to its newest
 * entry after a layout pass when the view model asks.
 */
using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace SeldeVia.StrategyMonitor.Desktop.Views;

public partial class MainWindow : Window
{
    public readonly MainViewModel _viewModel;
    private readonly ILogger<MainWindow> _logger;
    private readonly IConfiguration _configuration;

    public MainWindow(
        ILogger<MainWindow> logger,
        MainViewModel viewModel,
        LoginViewModel loginViewModel,
        IConfiguration configuration)
    {
        _logger = logger;
        _configuration = configuration;

        InitializeComponent();

        SetWindowSizeToPercentageOfScreen(80);

        DataContext = _viewModel = viewModel;

        loginViewModel.LoginSuccess += LoginViewModel_LoginSuccess;
    }

    private void LoginViewModel_LoginSuccess()
    {
        // A null User leaves the account empty; the first version comes from the CurrentVersion
        // configuration key, the second from the executing assembly.
        Title = $"Strategy Monitor - 使用者: {_viewModel.User?.Account} 目前版本[上傳機: {_configuration["CurrentVersion"]} 伺服器: {Assembly.GetExecutingAssembly().GetName().Version}]";
    }

    protected override async void OnClosed(EventArgs e)
    {
        await _viewModel.CloseConnectionAsync();

        _logger.LogInformation("Application closed by user.");

        Application.Current.Shutdown();
    }

    private void SetWindowSizeToPercentageOfScreen(double percentage)
    {
        double screenWidth = SystemParameters.PrimaryScreenWidth;
        double screenHeight = SystemParameters.PrimaryScreenHeight;

        // Example: percentage 80 on a 1920×1080 screen gives 1920 × 0.8 = 1536 by 1080 × 0.8 =
        // 864.
        var windowWidth = screenWidth * (percentage * 0.01);
        var windowHeight = screenHeight * (percentage * 0.01);

        Width = windowWidth;
        Height = windowHeight;
    }

    private void LogConsole_LayoutUpdated(object sender, EventArgs e)
    {
        var items = _viewModel.Logs;

        if (!(_viewModel.ShouldAutoScroll && items.Any())) return;

        LogConsole.ScrollIntoView(items[items.Count - 1]);

        // Clearing the flag makes the scroll happen once per request rather than on every layout
        // pass.
        _viewModel.ShouldAutoScroll = false;
    }
}
