/*
 * Hosts the navigation shell. The constructor wires the view model, the messenger and the load
 * events. OnLoaded then runs the view model's initialization, hands the named XAML controls to the
 * snackbar, dialog and navigation services, applies the system theme, shows queued startup dialogs
 * and opens the sign-in page. A UserLoggedInMessage later switches navigation to HomePage on the
 * UI thread. Unloading removes the load handlers and this window's messenger registrations.
 */
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Desktop.Startup;
using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using SeldeVia.StrategyMonitor.Desktop.Views.Pages;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;
using SeldeVia.StrategyMonitor.Infrastructure.Hosting.Abstractions;
using Microsoft.Extensions.Logging;
using Wpf.Ui;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;

namespace SeldeVia.StrategyMonitor.Desktop;

/// <summary>
/// 應用程式主視窗,作為容納所有主功能的殼層(Shell),
/// 並實作 <see cref="IShellWindow"/> 以利於 Generic Host 內起動。
/// </summary>
public sealed partial class MainWindow : FluentWindow, IShellWindow
{
    private readonly INavigationService _navigationService;
    private readonly ISnackbarService _snackbarService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IStartupDialogCoordinator _startupDialogCoordinator;
    private readonly IMessenger _messenger;
    private readonly ILogger<MainWindow> _logger;

    /// <summary>
    /// 初始化 <see cref="MainWindow"/> 類別的新執行個體。
    /// </summary>
    /// <param name="viewModel">視窗所使用的視圖模型。</param>
    /// <param name="navigationService">導覽服務。</param>
    /// <param name="snackbarService">Snackbar 服務。</param>
    /// <param name="contentDialogService">內容對話方塊服務。</param>
    /// <param name="startupDialogCoordinator">啟動期對話方塊協調器。</param>
    /// <param name="messenger">訊息匯流排。</param>
    /// <param name="logger">日誌記錄器。</param>
    /// <param name="mainViewModel">首頁監控主控台的視圖模型;隨殼層一起建立,登入訊息送出前即已訂閱。</param>
    public MainWindow(
        MainWindowViewModel viewModel,
        INavigationService navigationService,
        ISnackbarService snackbarService,
        IContentDialogService contentDialogService,
        IStartupDialogCoordinator startupDialogCoordinator,
        IMessenger messenger,
        ILogger<MainWindow> logger,
        MainViewModel mainViewModel)
    {
        _navigationService = navigationService;
        _snackbarService = snackbarService;
        _contentDialogService = contentDialogService;
        _startupDialogCoordinator = startupDialogCoordinator;
        _messenger = messenger;
        _logger = logger;
        ViewModel = viewModel;
        // The window itself is the binding source, so XAML reaches view model members through the
        // ViewModel property.
        DataContext = this;

        // Called before InitializeComponent, so the view model's login and logout handlers exist
        // before any XAML binding or load event runs; calling it a second time throws.
        ViewModel.RegisterMessengerHandlers();

        InitializeComponent();

        // 確保主視窗開啟時處於最大化狀態
        WindowState = WindowState.Maximized;

        // 監聽登入成功訊息,登入成功後切到 HomePage
        _messenger.Register<MainWindow, UserLoggedInMessage>(this, OnUserLoggedIn);

        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// 取得主視窗的視圖模型。
    /// </summary>
    public MainWindowViewModel ViewModel { get; }

    /// <summary>
    /// 當視窗載入時初始化各項 UI 服務(SnackbarPresenter / ContentDialog / NavigationView)。
    /// </summary>
    /// <param name="sender">事件來源。</param>
    /// <param name="e">路由事件參數。</param>
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        _logger.LogInformation("MainWindow.OnLoaded 已觸發;開始初始化 UI 服務。");
        // Awaited first, so the view model is initialized before the services and navigation are
        // set up. Because this is an async void handler, an exception here goes to the
        // dispatcher's unhandled-exception path.
        await ViewModel.InitializeAsyncCommand.ExecuteAsync(null);

        _snackbarService.SetSnackbarPresenter(SnackbarPresenter);
        _contentDialogService.SetDialogHost(RootContentDialog);
        // These controls exist only after InitializeComponent, so this is done in Loaded. The
        // navigation control must be set before the Navigate call below.
        _navigationService.SetNavigationControl(NavigationView);

        // 延遲套用系統主題
        ApplicationThemeManager.ApplySystemTheme();

        // UI 初始化完成後顯示建置期收集到的開始對話方塊
        await _startupDialogCoordinator.ShowPendingDialogsAsync();

        // 啟動完成後預設導覽至登入頁;HomePage 由 UserLoggedInMessage 觸發切換。
        _navigationService.Navigate(typeof(SignInPage));
    }

    /// <summary>
    /// 視窗關閉時取消事件訂閱並清除訊息匯流排。
    /// </summary>
    /// <param name="sender">事件來源。</param>
    /// <param name="e">路由事件參數。</param>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        Loaded -= OnLoaded;
        Unloaded -= OnUnloaded;
        // Removes only this window's registrations; the view model registered under its own
        // recipient and is not affected.
        _messenger.UnregisterAll(this);
    }

    /// <summary>
    /// <see cref="UserLoggedInMessage"/> 收到訊息時切到 HomePage。
    /// </summary>
    /// <param name="recipient">訊息接收者。</param>
    /// <param name="message">登入成功訊息。</param>
    private void OnUserLoggedIn(MainWindow recipient, UserLoggedInMessage message)
    {
        // The message may be sent from a background thread, and navigation touches UI controls.
        // The call is therefore re-posted to the dispatcher, and it re-enters this method where
        // CheckAccess is true.
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.BeginInvoke(() => OnUserLoggedIn(recipient, message));
            return;
        }

        _logger.LogInformation("收到 UserLoggedInMessage;切到 HomePage。");
        _navigationService.Navigate(typeof(HomePage));
    }
}
