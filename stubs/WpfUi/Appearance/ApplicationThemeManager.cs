// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using System.Windows;
using System.Windows.Media;
using Wpf.Ui.Controls;

namespace Wpf.Ui.Appearance;

/// <summary>
/// Keeps the application's theme, applies it to the <see cref="ThemesDictionary"/> among the
/// application's resources and raises <see cref="Changed"/>.
/// </summary>
public static class ApplicationThemeManager
{
    private static ApplicationTheme _current = ApplicationTheme.Unknown;

    /// <summary>Raised by every <see cref="Apply"/> with the theme and the system accent colour.</summary>
    public static event Action<ApplicationTheme, Color>? Changed;

    /// <summary>The theme last applied, else the one the application's <see cref="ThemesDictionary"/> starts with.</summary>
    public static ApplicationTheme GetAppTheme()
    {
        return _current != ApplicationTheme.Unknown
            ? _current
            : FindThemesDictionary(Application.Current?.Resources)?.Theme ?? ApplicationTheme.Unknown;
    }

    public static void Apply(ApplicationTheme theme)
    {
        _current = theme;
        if (FindThemesDictionary(Application.Current?.Resources) is { } themes)
        {
            themes.Theme = theme;
        }

        Changed?.Invoke(theme, SystemParameters.WindowGlassColor);
    }

    /// <summary>Applies the theme Windows uses for apps: high contrast, else dark or light.</summary>
    public static void ApplySystemTheme()
    {
        Apply(GetSystemTheme());
    }

    private static ApplicationTheme GetSystemTheme()
    {
        if (SystemParameters.HighContrast)
        {
            return ApplicationTheme.HighContrast;
        }

        if (!OperatingSystem.IsWindows())
        {
            return ApplicationTheme.Light;
        }

        // AppsUseLightTheme is 0 when Windows is set to the dark mode for apps.
        var appsUseLightTheme = Microsoft.Win32.Registry.GetValue(
            @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize",
            "AppsUseLightTheme",
            1);
        return appsUseLightTheme is 0 ? ApplicationTheme.Dark : ApplicationTheme.Light;
    }

    private static ThemesDictionary? FindThemesDictionary(ResourceDictionary? resources)
    {
        if (resources is null)
        {
            return null;
        }

        if (resources is ThemesDictionary themes)
        {
            return themes;
        }

        return resources.MergedDictionaries.Select(FindThemesDictionary).FirstOrDefault(found => found is not null);
    }
}
