// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Wpf.Ui.Controls;

/// <summary>A short message: <see cref="Title"/>, content and <see cref="Icon"/>, coloured by <see cref="Appearance"/>.</summary>
public class Snackbar : ContentControl
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        nameof(Title), typeof(object), typeof(Snackbar), new PropertyMetadata(null));

    public static readonly DependencyProperty AppearanceProperty = DependencyProperty.Register(
        nameof(Appearance), typeof(ControlAppearance), typeof(Snackbar), new PropertyMetadata(ControlAppearance.Secondary));

    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(object), typeof(Snackbar), new PropertyMetadata(null));

    static Snackbar()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(typeof(Snackbar)));
    }

    public object? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public ControlAppearance Appearance
    {
        get => (ControlAppearance)GetValue(AppearanceProperty);
        set => SetValue(AppearanceProperty, value);
    }

    public object? Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }
}

/// <summary>Shows one <see cref="Snackbar"/> at a time at its bottom, each for its timeout.</summary>
public class SnackbarPresenter : ContentControl
{
    private readonly DispatcherTimer _timer = new();

    public SnackbarPresenter()
    {
        VerticalAlignment = VerticalAlignment.Bottom;
        HorizontalAlignment = HorizontalAlignment.Center;
        Focusable = false;
        _timer.Tick += (_, _) =>
        {
            _timer.Stop();
            Content = null;
        };
    }

    /// <summary>Replaces the snackbar shown, if any, with <paramref name="snackbar"/>.</summary>
    internal void Show(Snackbar snackbar, TimeSpan timeout)
    {
        _timer.Stop();
        Content = snackbar;
        _timer.Interval = timeout;
        _timer.Start();
    }
}
