/*
 * Backs a settings dialog. InitializeAsync copies the stored user settings into observable
 * properties, or fills in fixed defaults when nothing is stored. Two commands let the user pick
 * the MultiCharts and XQ folders, and three send a test message through the Line, Telegram or
 * Teams notification service. Save builds a new UserSettings from the properties and writes it.
 * Save, only after a successful write, and Cancel both raise Closed, so whoever owns the dialog
 * decides how to close it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SeldeVia.StrategyMonitor.Desktop.Helpers;
using SeldeVia.StrategyMonitor.Desktop.Services;
using SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Modules;
using SeldeVia.StrategyMonitor.Notifications.Line;
using SeldeVia.StrategyMonitor.Notifications.MicrosoftTeams;
using SeldeVia.StrategyMonitor.Notifications.Telegram;
using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

public sealed partial class SystemSettingsViewModel : ViewModel
{
    private readonly IDialogService _dialogService;
    private readonly IUserSettingsStorageManager _settings;
    private readonly INotifications _notifications;
    /// <summary>
    /// Raised by Save after a successful write and by Cancel; while no handler is assigned it is
    /// null and nothing is invoked.
    /// </summary>
    public Action? Closed;

    /// <summary>
    /// Changed only by the folder-picking commands, and never written to the saved settings.
    /// </summary>
    [ObservableProperty]
    private bool _topMost;

    [ObservableProperty]
    private bool _enableMultiCharts;

    [ObservableProperty]
    private string _multiChartsPath;

    [ObservableProperty]
    private bool _enableXQ;

    [ObservableProperty]
    private string _xqPath;

    [ObservableProperty]
    private bool _enableLineNotify;

    [ObservableProperty]
    private string _lineNotifyToken;

    [ObservableProperty]
    private bool _enableTelegram;

    [ObservableProperty]
    private string _telegramBotToken;

    [ObservableProperty]
    private string _telegramChatId;

    [ObservableProperty]
    private bool _enableTeamsWebhook;

    [ObservableProperty]
    private string _teamsWebhookUrl;

    public SystemSettingsViewModel(
        ILogger<SystemSettingsViewModel> logger,
        IDialogService dialogService,
        IUserSettingsStorageManager settings,
        INotifications notifications) : base(logger)
    {
        _dialogService = dialogService;
        _settings = settings;
        _notifications = notifications;
    }

    protected override Task InitializeAsync()
    {
        var settings = _settings.Read();

        // IsNull marks the case where no settings have been stored yet; the defaults then fill
        // every edited property so none is left null for the bindings or for Save.
        if (settings.IsNull)
        {
            UseDefaultSettings();
            return Task.CompletedTask;
        }

        ApplySettings(settings.Value);

        return Task.CompletedTask;
    }

    [RelayCommand]
    private void SelectMultiChartsPath()
    {
        // The dialog drops its topmost state so the folder picker can show above it, then is
        // brought to the front and made topmost again once the picker returns.
        TopMost = false;
        MultiChartsPath = _dialogService.SelectDirectory(MultiChartsPath);
        _dialogService.Activate<SystemSettingsDialog>();
        TopMost = true;
    }

    [RelayCommand]
    private void SelectXQPath()
    {
        TopMost = false;
        XqPath = _dialogService.SelectDirectory(XqPath);
        _dialogService.Activate<SystemSettingsDialog>();
        TopMost = true;
    }

    [RelayCommand]
    private async Task TestLineNotifyAsync()
    {
        await TestNotificationAsync<ILineNotificationService>();
    }

    [RelayCommand]
    private async Task TestTelegramAsync()
    {
        await TestNotificationAsync<ITelegramNotificationService>();
    }

    [RelayCommand]
    private async Task TestTeamsWebhookAsync()
    {
        await TestNotificationAsync<ITeamsNotificationService>();
    }

    [RelayCommand]
    private void Save()
    {
        // The stored settings are read again to carry over Username and StrategyCenterUrl, which
        // this dialog does not edit; with nothing stored yet they stay empty. TopMost is not part
        // of the saved settings.
        var current = _settings.Read();

        var settings = new UserSettings
        {
            Username = current.ValueOrDefault?.Username ?? string.Empty,
            StrategyCenterUrl = current.ValueOrDefault?.StrategyCenterUrl ?? string.Empty,
            EnableMultiCharts = EnableMultiCharts,
            MultiChartsPath = MultiChartsPath,
            EnableXQ = EnableXQ,
            XqPath = XqPath,
            EnableLineNotify = EnableLineNotify,
            LineNotifyToken = LineNotifyToken,
            EnableTelegram = EnableTelegram,
            TelegramBotToken = TelegramBotToken,
            TelegramChatId = TelegramChatId,
            EnableTeamsWebhook = EnableTeamsWebhook,
            TeamsWebhookUrl = TeamsWebhookUrl,
        };

        var result = _settings.Write(settings);

        // On a failed write the dialog stays open and Closed is not raised, so the user can retry
        // or cancel.
        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
            return;
        }

        WindowHelper.Messages.SuccessfulOperation("儲存成功");

        Closed?.Invoke();
    }

    [RelayCommand]
    private void Cancel()
    {
        Closed?.Invoke();
    }

    /// <summary>
    /// Shared by the three test commands: the type argument is passed on to SendAsync, and either
    /// the failure or a success notice is shown in a message box.
    /// </summary>
    private async Task TestNotificationAsync<TNotification>()
        where TNotification : INotificationService
    {
        var result = await _notifications.SendAsync<TNotification>(
            "This is a test message from StrategyMonitor");

        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
            return;
        }

        MessageBox.ShowSuccess("測試成功");
    }

    /// <summary>
    /// Both chart integrations and all three notification channels start disabled, with fixed
    /// folder paths and every token, chat id and webhook URL empty, so Save writes empty strings
    /// rather than null.
    /// </summary>
    private void UseDefaultSettings()
    {
        EnableMultiCharts = false;
        MultiChartsPath = "C:\\StrategyMonitor\\MultiCharts";
        EnableXQ = false;
        XqPath = "C:\\StrategyMonitor\\XQ";
        EnableLineNotify = false;
        LineNotifyToken = string.Empty;
        EnableTelegram = false;
        TelegramBotToken = string.Empty;
        TelegramChatId = string.Empty;
        EnableTeamsWebhook = false;
        TeamsWebhookUrl = string.Empty;
    }

    /// <summary>
    /// Copies every field this dialog edits; Username and StrategyCenterUrl are not held here,
    /// which is why Save reads them back from storage.
    /// </summary>
    private void ApplySettings(UserSettings settings)
    {
        EnableMultiCharts = settings.EnableMultiCharts;
        MultiChartsPath = settings.MultiChartsPath;
        EnableXQ = settings.EnableXQ;
        XqPath = settings.XqPath;
        EnableLineNotify = settings.EnableLineNotify;
        LineNotifyToken = settings.LineNotifyToken;
        EnableTelegram = settings.EnableTelegram;
        TelegramBotToken = settings.TelegramBotToken;
        TelegramChatId = settings.TelegramChatId;
        EnableTeamsWebhook = settings.EnableTeamsWebhook;
        TeamsWebhookUrl = settings.TeamsWebhookUrl;
    }
}
