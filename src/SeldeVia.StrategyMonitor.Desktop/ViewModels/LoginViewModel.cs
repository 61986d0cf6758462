/*
 * Drives the login form: the constructor loads the server URL list from configuration, restores
 * the last username and server from stored user settings, and builds the window title.
 * LoginCommand stays enabled only while username, password and server URL are all non-empty. A
 * successful sign-in saves the username and server, sends a UserLoggedInMessage with the sign-in
 * result, shows MainWindow and hides LoginWindow.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Desktop.Services;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Domain.Events;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using SeldeVia.StrategyMonitor.Desktop.Views;
using SeldeVia.StrategyMonitor.Resources;
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;
using SeldeVia.StrategyMonitor.Modules.Abstractions.Identity;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels;

public sealed partial class LoginViewModel : ObservableRecipient
{
    private readonly IWindowService
        _windowService;
    private readonly ISignInManager 
        _signInManager;
    private readonly IUserSettingsStorageManager 
        _userSettingsStorage;
    private readonly IResourceService
        _resourceService;
    private readonly IMessenger
        _messenger;
        
    /// <summary>
    /// Each change to this field makes LoginCommand re-check CanLogin, so the command's enabled
    /// state follows the user's typing.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private string _serverUrl;
    
    public ObservableCollection<string> ServerUrls { get; set; } = new ObservableCollection<string>();
    
    public event Action LoginSuccess;
    
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private string _username = string.Empty;
    
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private string _password = string.Empty;
    
    [ObservableProperty]
    private string _windowTitle = string.Empty;

    public LoginViewModel(IWindowService windowService,
        ISignInManager signInManager,
        IUserSettingsStorageManager userSettingsStorageManager,
        IResourceService resourceService,
        IConfiguration configuration, 
        IMessenger messenger)
    {
        _windowService = windowService;
        _resourceService = resourceService;
        _userSettingsStorage = userSettingsStorageManager;
        _signInManager = signInManager;
        _messenger = messenger;
        
        // A missing section throws, so the view model cannot be built without it, but an empty
        // array passes and leaves ServerUrl empty.
        var serverUrls = configuration.GetSection("StrategyCenterUrl").Get<string[]>() 
                        ?? throw new InvalidOperationException("The StrategyCenterUrl section is missing in the configuration file.");
        foreach (var url in serverUrls)
        {
            ServerUrls.Add(url);
        }
        Maybe<UserSettings> userSettingsMaybe = _userSettingsStorage.Read();

        // With no stored settings, the first configured URL is selected, or an empty string if the
        // list is empty.
        if (userSettingsMaybe.IsNull)
        {
            // 使用第一個 URL 作為預設伺服器 URL
            ServerUrl = ServerUrls.FirstOrDefault() ?? string.Empty;
        }
        else
        {
            var userSettings = userSettingsMaybe.Value;
            var lastLoginUsername = userSettings.Username;
            var lastLoginServerUrl = userSettings.StrategyCenterUrl;
            Username = lastLoginUsername;
            // The restored URL is set as stored, even if it is not one of the configured
            // ServerUrls entries.
            ServerUrl = lastLoginServerUrl;
        }
        // A missing CurrentVersion key gives empty brackets, because a null value interpolates as
        // empty text.
        WindowTitle = "使用者登入" + '\t' + $"版本資訊 [{configuration["CurrentVersion"]}]";
    }

    [RelayCommand(CanExecute = nameof(CanLogin))]
    internal async Task LoginAsync()
    {
        var signInResult = await _signInManager.SignInAsync(new SignInRequest(Username, Password, ServerUrl));
        // On failure the error is shown and nothing is saved, so the stored settings and the
        // windows stay as they were.
        if (signInResult.IsFailure)
        {
            MessageBox.ShowFailureResult(signInResult);
            return;
        }
        // Settings are read again so the with-expression keeps any other stored fields and
        // replaces only the username and server. The password is never written.
        var optionUserSettings = _userSettingsStorage.Read();
        var userSettings = optionUserSettings.IsNull ? new UserSettings
        {
            Username = Username,
            StrategyCenterUrl = ServerUrl
        } : optionUserSettings.Value with
        {
            Username = Username,
            StrategyCenterUrl = ServerUrl
        };
        
        _userSettingsStorage.Write(userSettings);
        // The message carries the sign-in result value and is sent before the main window is
        // shown.
        _messenger.Send(new UserLoggedInMessage(signInResult.Value));
        _windowService.Show<Views.MainWindow>();
        _windowService.Hide<LoginWindow>();
    }

    /// <summary>
    /// For example, Username "a", Password "" and any ServerUrl give false, because every field
    /// must be non-empty.
    /// </summary>
    internal bool CanLogin()
    {
        return !string.IsNullOrEmpty(Username) &&
               !string.IsNullOrEmpty(Password) &&
               !string.IsNullOrEmpty(ServerUrl);
    }
}
