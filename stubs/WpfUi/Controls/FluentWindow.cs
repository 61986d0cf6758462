// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using System.Windows;

namespace Wpf.Ui.Controls;

/// <summary>
/// A plain <see cref="Window"/> whose background and text colour follow the theme brushes of
/// <see cref="ThemesDictionary"/>.
/// </summary>
public class FluentWindow : Window
{
    /// <summary>Accepted for the XAML that sets it; the system title bar stays in place.</summary>
    public static readonly DependencyProperty ExtendsContentIntoTitleBarProperty = DependencyProperty.Register(
        nameof(ExtendsContentIntoTitleBar), typeof(bool), typeof(FluentWindow), new PropertyMetadata(false));

    public FluentWindow()
    {
        SetResourceReference(BackgroundProperty, ThemesDictionary.BackgroundBrushKey);
        SetResourceReference(ForegroundProperty, ThemesDictionary.ForegroundBrushKey);
    }

    public bool ExtendsContentIntoTitleBar
    {
        get => (bool)GetValue(ExtendsContentIntoTitleBarProperty);
        set => SetValue(ExtendsContentIntoTitleBarProperty, value);
    }
}

/// <summary>A plain bar that shows <see cref="Title"/>.</summary>
public class TitleBar : System.Windows.Controls.Control
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        nameof(Title), typeof(string), typeof(TitleBar), new PropertyMetadata(string.Empty));

    static TitleBar()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TitleBar), new FrameworkPropertyMetadata(typeof(TitleBar)));
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
}
