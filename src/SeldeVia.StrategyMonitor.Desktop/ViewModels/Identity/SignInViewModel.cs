/*
 * Backs the sign-in screen. InitializeAsync fills the server list from options and pre-fills the
 * account and server from saved user settings. SubmitCommand validates the input and signs in. On
 * success it records the user, saves the account and server back to settings, and broadcasts a
 * UserLoggedInMessage. Errors are shown through ErrorMessage, and its change handler keeps
 * HasError in step.
 */
using System.Collections.ObjectModel;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;
using SeldeVia.StrategyMonitor.Infrastructure.Resources;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Settings;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Identity;

/// <summary>登入畫面的資料與命令。</summary>
public sealed partial class SignInViewModel : ViewModel
{
    private readonly ISignInManager _signInManager;
    private readonly ICurrentUser _currentUser;
    private readonly IUserSettingsStorageManager _settingsStorage;
    private readonly ICurrentServerUrl _currentServerUrl;
    private readonly IOptionsMonitor<StrategyCenterOptions> _strategyCenterOptions;
    private readonly IMessenger _messenger;

    public ObservableCollection<string> ServerUrls { get; } = new();

    [ObservableProperty]
    private string _account = string.Empty;

    [ObservableProperty]
    private string _password = string.Empty;

    [ObservableProperty]
    private string _serverUrl = string.Empty;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private bool _hasError;

    public SignInViewModel(
        ILogger<SignInViewModel> logger,
        ISignInManager signInManager,
        ICurrentUser currentUser,
        IUserSettingsStorageManager settingsStorage,
        ICurrentServerUrl currentServerUrl,
        IOptionsMonitor<StrategyCenterOptions> strategyCenterOptions,
        IMessenger messenger)
        : base(logger)
    {
        _signInManager = signInManager;
        _currentUser = currentUser;
        _settingsStorage = settingsStorage;
        _currentServerUrl = currentServerUrl;
        _strategyCenterOptions = strategyCenterOptions;
        _messenger = messenger;

        // The command is enabled only while IsBusy is false. FlowExceptionsToTaskScheduler keeps
        // exceptions from SubmitAsync from being rethrown to the code that calls Execute.
        SubmitCommand = new AsyncRelayCommand(SubmitAsync, () => !IsBusy, AsyncRelayCommandOptions.FlowExceptionsToTaskScheduler);
    }

    public IAsyncRelayCommand SubmitCommand { get; }

    protected override Task InitializeAsync()
    {
        var baseAddresses = _strategyCenterOptions.CurrentValue.BaseAddresses;
        // Cleared first so that running initialization again rebuilds the list instead of
        // appending duplicates.
        ServerUrls.Clear();
        foreach (var address in baseAddresses)
        {
            ServerUrls.Add(address);
        }

        var saved = _settingsStorage.Current;

        // The saved server is pushed into the shared current server only when none is set yet, so
        // a value already chosen elsewhere is kept.
        if (!string.IsNullOrWhiteSpace(saved.StrategyCenterUrl)
            && string.IsNullOrWhiteSpace(_currentServerUrl.Current)
        )
        {
            _currentServerUrl.SetCurrent(saved.StrategyCenterUrl);
        }

        if (!string.IsNullOrWhiteSpace(saved.UserName))
            Account = saved.UserName;
        // The saved server wins. Otherwise the first configured address is chosen: with no saved
        // URL and addresses [A, B], ServerUrl becomes A. With neither, it stays empty.
        if (!string.IsNullOrWhiteSpace(saved.StrategyCenterUrl))
            ServerUrl = saved.StrategyCenterUrl;
        else if (ServerUrls.Count > 0)
            ServerUrl = ServerUrls[0];
        return Task.CompletedTask;
    }

    private async Task SubmitAsync()
    {
        // Clearing the message also resets HasError, so an error from a previous attempt does not
        // linger.
        ErrorMessage = null;

        // Validation runs before IsBusyFor, so a missing field shows a message without toggling
        // busy state or calling the sign-in manager.
        if (string.IsNullOrWhiteSpace(Account) || string.IsNullOrWhiteSpace(Password) || string.IsNullOrWhiteSpace(ServerUrl))
        {
            ErrorMessage = "請輸入帳號、密碼,並選擇伺服器位址。";
            return;
        }

        await IsBusyFor(async () =>
        {
            // Account and server are trimmed, but the password is passed as typed.
            var request = new SignInRequest(Account.Trim(), Password, ServerUrl.Trim());
            var result = await _signInManager.SignInAsync(request).ConfigureAwait(true);

            if (result.IsFailure)
            {
                ErrorMessage = result.Error.Message;
                Logger.LogWarning("登入失敗: {Code} {Message}", result.Error.Code, result.Error.Message);
                return;
            }

            _currentUser.SetUser(result.Value);

            // Copies the current settings record with only the user name and server replaced,
            // which keeps any other saved values.
            var updated = _settingsStorage.Current with
            {
                UserName = result.Value.Account,
                StrategyCenterUrl = ServerUrl.Trim(),
            };
            var saveResult = await _settingsStorage.SaveAsync(updated).ConfigureAwait(true);
            // A failed save is only logged. The user stays signed in and the login message is
            // still sent.
            if (saveResult.IsFailure)
            {
                Logger.LogWarning("寫入 user-settings.json 失敗: {Code} {Message}", saveResult.Error.Code, saveResult.Error.Message);
            }
            // Sent after SetUser, so the current user is already set when recipients handle it.
            _messenger.Send(new UserLoggedInMessage(result.Value));

            Logger.LogInformation("使用者 {Account} 登入成功", result.Value.Account);
        }).ConfigureAwait(true);
    }

    partial void OnErrorMessageChanged(string? value)
        => HasError = !string.IsNullOrWhiteSpace(value);
}
