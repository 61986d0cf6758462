// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using System.Windows;
using System.Windows.Media;
using Wpf.Ui.Appearance;

namespace Wpf.Ui.Controls;

/// <summary>
/// Holds the theme brushes (keys <see cref="BackgroundBrushKey"/> and <see cref="ForegroundBrushKey"/>)
/// of <see cref="Theme"/>; <see cref="ApplicationThemeManager.Apply"/> swaps them in place.
/// </summary>
public class ThemesDictionary : ResourceDictionary
{
    public const string BackgroundBrushKey = "ApplicationBackgroundBrush";
    public const string ForegroundBrushKey = "TextFillColorPrimaryBrush";

    private ApplicationTheme _theme;

    public ThemesDictionary()
    {
        Theme = ApplicationTheme.Light;
    }

    public ApplicationTheme Theme
    {
        get => _theme;
        set
        {
            _theme = value;
            (Brush background, Brush foreground) = value switch
            {
                ApplicationTheme.Dark => ((Brush)new SolidColorBrush(Color.FromRgb(0x20, 0x20, 0x20)), (Brush)Brushes.White),
                ApplicationTheme.HighContrast => (SystemColors.WindowBrush, SystemColors.WindowTextBrush),
                _ => (new SolidColorBrush(Color.FromRgb(0xF3, 0xF3, 0xF3)), Brushes.Black),
            };
            this[BackgroundBrushKey] = background;
            this[ForegroundBrushKey] = foreground;
        }
    }
}

/// <summary>
/// Merged beside <see cref="ThemesDictionary"/>; the controls' styles come from this assembly's
/// Themes/Generic.xaml, so it holds nothing itself.
/// </summary>
public class ControlsDictionary : ResourceDictionary
{
}
