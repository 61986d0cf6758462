/*
 * Keeps CurrentApplicationTheme and the Wpf.Ui theme manager in step in both directions.
 * Initialization reads the active theme and subscribes to theme changes. Setting the property from
 * the UI applies that theme.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using Microsoft.Extensions.Logging;
using Wpf.Ui.Appearance;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Pages;

/// <summary>
/// 設定頁 ViewModel。
/// - 「外觀」區塊: 對應 Wpf.Ui <see cref="ApplicationTheme"/>。
/// - 切換時呼叫 <see cref="ApplicationThemeManager"/> 套用主題。
/// </summary>
public sealed partial class SettingsPageViewModel : ViewModel
{
    [ObservableProperty]
    private ApplicationTheme _currentApplicationTheme;

    public SettingsPageViewModel(ILogger<SettingsPageViewModel> logger)
        : base(logger)
    {
    }

    protected override Task InitializeAsync()
    {
        CurrentApplicationTheme = ApplicationThemeManager.GetAppTheme();
        ApplicationThemeManager.Changed += OnThemeChanged;
        return Task.CompletedTask;
    }

    private void OnThemeChanged(ApplicationTheme currentApplicationTheme, System.Windows.Media.Color systemAccent)
    {
        // The equality check stops a change that the manager reports back from being applied a
        // second time.
        if (CurrentApplicationTheme == currentApplicationTheme)
        {
            return;
        }

        CurrentApplicationTheme = currentApplicationTheme;
    }

    /// <summary>
    /// The generated setter calls this only when the value actually differs. So the first read in
    /// InitializeAsync re-applies the active theme only if it differs from the field's default.
    /// </summary>
    partial void OnCurrentApplicationThemeChanged(ApplicationTheme oldValue, ApplicationTheme newValue)
        => ApplicationThemeManager.Apply(newValue);
}
