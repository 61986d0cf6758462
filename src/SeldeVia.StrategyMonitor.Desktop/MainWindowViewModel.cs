/*
 * Holds the shell's menu collections and an authentication flag that messenger handlers update. A
 * login message sets the flag and replaces the main and footer menus with new collections, while a
 * logout message clears the flag and empties those collections in place. The properties are
 * generated by the MVVM toolkit's ObservableProperty, so each assignment raises PropertyChanged.
 * RegisterMessengerHandlers must run once before these messages have any effect.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using SeldeVia.StrategyMonitor.Desktop.Views.Pages;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;
using Microsoft.Extensions.Logging;
using Wpf.Ui.Controls;

namespace SeldeVia.StrategyMonitor.Desktop;

/// <summary>
/// <see cref="MainWindow"/> 的視圖模型,集中管理 NavigationView 選單與登入狀態。
/// 透過 CommunityToolkit.Mvvm 的 <c>[ObservablePropertyAttribute]</c> 提供屬性變更通知,
/// 並透過 Messenger 訂閱 <see cref="UserLoggedInMessage"/> / <see cref="UserLoggedOutMessage"/>
/// 動態增減選單項目。
/// </summary>
public sealed partial class MainWindowViewModel : ViewModel
{
    private readonly ILogger<MainWindowViewModel> _logger;
    private readonly IMessenger _messenger;

    /// <summary>
    /// 初始化 <see cref="MainWindowViewModel"/> 類別的新執行個體。
    /// </summary>
    /// <param name="logger">日誌記錄器。</param>
    /// <param name="messenger">訊息匯流排(CommunityToolkit.Mvvm)。</param>
    /// <exception cref="ArgumentNullException"><paramref name="logger"/> 或 <paramref name="messenger"/> 為 <c>null</c>。</exception>
    public MainWindowViewModel(ILogger<MainWindowViewModel> logger, IMessenger messenger)
        : base(logger)
    {
        ArgumentNullException.ThrowIfNull(logger);
        ArgumentNullException.ThrowIfNull(messenger);

        _logger = logger;
        _messenger = messenger;
    }

    /// <summary>
    /// 取得或設定主選單項目集合。
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<object> MenuItems { get; set; }

    /// <summary>
    /// 取得或設定底部選單項目集合。
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<object> FooterMenuItems { get; set; }

    /// <summary>
    /// 取得或設定系統托盤選單項目集合。
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<Control> TrayMenuItems { get; set; }

    /// <summary>
    /// 取得或設定目前使用者是否為已登入狀態。
    /// </summary>
    [ObservableProperty]
    public partial bool IsAuthenticated { get; set; }

    /// <summary>
    /// 註冊訊息匯流排訂閱,於 <see cref="UserLoggedInMessage"/> 收到時將 <see cref="IsAuthenticated"/>
    /// 設為 <c>true</c> 並填入業務選單項目。應於 <see cref="MainWindow"/> 建立期間呼叫一次。
    /// </summary>
    /// <exception cref="InvalidOperationException">於同一個 <see cref="MainWindowViewModel"/> 實體上重複呼叫。</exception>
    public void RegisterMessengerHandlers()
    {
        // Both handlers ignore their recipient and message arguments and act on this instance. The
        // toolkit throws if the same recipient registers the same message type twice, which is why
        // a second call fails.
        _messenger.Register<MainWindowViewModel, UserLoggedInMessage>(this, (_, _) =>
        {
            // The flag changes before the menus are filled, so bindings on IsAuthenticated update
            // first. A repeated login message runs both steps again and replaces the menus with
            // fresh items.
            IsAuthenticated = true;
            PopulateMenuItems();
            _logger.LogInformation("MainWindowViewModel.IsAuthenticated → true;選單已填入。");
        });

        _messenger.Register<MainWindowViewModel, UserLoggedOutMessage>(this, (_, _) =>
        {
            IsAuthenticated = false;
            ClearMenuItems();
            _logger.LogInformation("MainWindowViewModel.IsAuthenticated → false;選單已清空。");
        });
    }

    /// <summary>
    /// 填入導覽選單項目,並以新的 <see cref="ObservableCollection{T}"/> 實體替換
    /// <c>MenuItems</c>/<c>FooterMenuItems</c> 以觸發綁定刷新。
    /// </summary>
    private void PopulateMenuItems()
    {
        // Assigning new collections raises PropertyChanged for MenuItems and FooterMenuItems, so
        // the NavigationView rebinds to the new sets. The collection expression builds an
        // ObservableCollection from the two items.
        MenuItems =
        [
            new NavigationViewItem
            {
                // Each item pairs its display text with the page type that navigation opens when
                // the item is selected, and uses a symbol icon at font size 14.
                Content = "首頁",
                TargetPageType = typeof(HomePage),
                Icon = new SymbolIcon
                {
                    Symbol = SymbolRegular.Home24,
                    FontSize = 14,
                },
            },
            new NavigationViewItem
            {
                Content = "所有策略",
                TargetPageType = typeof(StrategiesPage),
                Icon = new SymbolIcon
                {
                    Symbol = SymbolRegular.BoardChart24,
                    FontSize = 14,
                },
            },
        ];

        // The footer holds the settings and information pages, also as two items.
        FooterMenuItems =
        [
            new NavigationViewItem
            {
                Content = "設定",
                TargetPageType = typeof(SettingsPage),
                Icon = new SymbolIcon
                {
                    Symbol = SymbolRegular.Settings24,
                    FontSize = 14,
                },
            },
            new NavigationViewItem
            {
                Content = "應用程式資訊",
                TargetPageType = typeof(InfoPage),
                Icon = new SymbolIcon
                {
                    Symbol = SymbolRegular.Info24,
                    FontSize = 14,
                },
            },
        ];
    }

    /// <summary>
    /// 清空導覽選單(登出後呼叫)。
    /// </summary>
    private void ClearMenuItems()
    {
        // Empties the existing instances in place, so bound controls see CollectionChanged rather
        // than a property change; the next login assigns new collections again.
        MenuItems.Clear();
        FooterMenuItems.Clear();
    }
}
