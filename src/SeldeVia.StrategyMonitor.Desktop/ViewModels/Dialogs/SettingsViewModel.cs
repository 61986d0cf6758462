/*
 * Backs the settings dialog by loading stored user settings, or defaults, into bindable
 * properties. The save command stays enabled only while every turned-on feature has its path or
 * token. Saving writes the settings back and then signals the dialog to close through the Closed
 * callback. Storage is read again at save time so that fields this dialog does not edit survive
 * the write.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Desktop.Helpers;
using SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;
using SeldeVia.StrategyMonitor.Domain;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

public sealed partial class SettingsViewModel : ObservableRecipient
{
    private readonly IUserSettingsStorageManager _userSettingsStorage;
    private readonly IWindowService _windowService;

    public SettingsViewModel(IUserSettingsStorageManager userSettingsStorage, IWindowService windowService)
    {
        _userSettingsStorage = userSettingsStorage;
        _windowService = windowService;

        // Read yields an optional value, and when nothing is stored the defaults are used instead.
        var getSettingsResult = _userSettingsStorage.Read();
        if (getSettingsResult.IsNull)
        {
            UseDefaultSettings();
            return;
        }

        ApplySettings(getSettingsResult.Value);
    }

    /// <summary>
    /// Each bindable field below re-evaluates SaveCommand when it changes, so the save button
    /// updates as the user types or toggles.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _multiChartsPath = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _xqPath = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _signalWallPath = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _enableNotification;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _lineNotifyToken = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _enableMultiChartsMonitor;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _enableXQMonitor;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _enableSignalWallMonitor;

    /// <summary>
    /// The dialog sets this to its own Close; if it is left null, closing the view model does
    /// nothing.
    /// </summary>
    public Action? Closed;

    [RelayCommand(CanExecute = nameof(CanSave))]
    private void Save()
    {
        // Username and StrategyCenterUrl are not edited here and are carried over from what is
        // already stored, or stay empty on a first run with nothing stored.
        var getSettingsResult = _userSettingsStorage.Read();
        var settings = new UserSettings
        {
            Username = getSettingsResult.ValueOrDefault?.Username ?? string.Empty,
            StrategyCenterUrl = getSettingsResult.ValueOrDefault?.StrategyCenterUrl ?? string.Empty,
            LineNotifyToken = LineNotifyToken,
            EnableLineNotify = EnableNotification,
            EnableMultiCharts = EnableMultiChartsMonitor,
            EnableXQ = EnableXQMonitor,
            MultiChartsPath = MultiChartsPath,
            XqPath = XqPath,
        };
        // On failure the error is shown and the dialog stays open with the user's edits.
        var writeResult = _userSettingsStorage.Write(settings);
        if (writeResult.IsFailure)
        {
            MessageBox.ShowFailureResult(writeResult);
            return;
        }

        WindowHelper.Messages.SuccessfulOperation(message: "儲存成功");
        // Close runs only after a successful write, so the dialog closes only when the settings
        // were saved.
        Close();
    }

    /// <summary>
    /// Each enabled feature needs a non-empty value. For example, EnableXQMonitor set to true with
    /// XqPath empty returns false and disables Save.
    /// </summary>
    private bool CanSave()
    {
        if (EnableMultiChartsMonitor && string.IsNullOrEmpty(MultiChartsPath))
            return false;

        if (EnableXQMonitor && string.IsNullOrEmpty(XqPath))
            return false;

        if (EnableSignalWallMonitor && string.IsNullOrEmpty(SignalWallPath))
            return false;

        if (EnableNotification && string.IsNullOrEmpty(LineNotifyToken))
            return false;

        return true;
    }

    [RelayCommand]
    private void Close()
    {
        Closed?.Invoke();
    }

    [RelayCommand]
    private void SelectMultiChartsPath()
    {
        // The picker starts at the current path, and afterwards the settings dialog is brought
        // back to the front.
        MultiChartsPath = WindowHelper.SelectDirectory(MultiChartsPath);
        _windowService.Activate<SettingsDialog>();
    }

    /// <summary>
    /// All monitors and notifications start disabled, so CanSave holds even though the token is
    /// empty.
    /// </summary>
    private void UseDefaultSettings()
    {
        MultiChartsPath = @"C:\StrategyMonitor\MultiCharts";
        XqPath = @"C:\StrategyMonitor\XQ";
        SignalWallPath = @"C:\StrategyMonitor\SignalWall";

        LineNotifyToken = string.Empty;

        EnableMultiChartsMonitor = false;
        EnableXQMonitor = false;
        EnableSignalWallMonitor = false;
        EnableNotification = false;
    }

    private void ApplySettings(UserSettings settings)
    {
        MultiChartsPath = settings.MultiChartsPath;
        XqPath = settings.XqPath;

        EnableMultiChartsMonitor = settings.EnableMultiCharts;
        EnableXQMonitor = settings.EnableXQ;

        LineNotifyToken = settings.LineNotifyToken;
        EnableNotification = settings.EnableLineNotify;
    }
}
