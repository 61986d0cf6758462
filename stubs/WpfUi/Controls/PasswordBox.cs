// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using System.Windows;

namespace Wpf.Ui.Controls;

/// <summary>
/// A WPF password box (PART_PasswordBox in Themes/Generic.xaml) with <see cref="PlaceholderText"/>
/// and a bindable <see cref="Password"/>. <see cref="PasswordChanged"/> is raised on every change,
/// also when <see cref="Password"/> is set from code.
/// </summary>
[TemplatePart(Name = "PART_PasswordBox", Type = typeof(System.Windows.Controls.PasswordBox))]
public class PasswordBox : System.Windows.Controls.Control
{
    public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(
        nameof(Password), typeof(string), typeof(PasswordBox),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

    public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(
        nameof(PlaceholderText), typeof(string), typeof(PasswordBox), new PropertyMetadata(string.Empty));

    private System.Windows.Controls.PasswordBox? _inner;

    static PasswordBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PasswordBox), new FrameworkPropertyMetadata(typeof(PasswordBox)));
        FocusableProperty.OverrideMetadata(typeof(PasswordBox), new FrameworkPropertyMetadata(false));
    }

    public event RoutedEventHandler? PasswordChanged;

    public string Password
    {
        get => (string)GetValue(PasswordProperty);
        set => SetValue(PasswordProperty, value);
    }

    public string PlaceholderText
    {
        get => (string)GetValue(PlaceholderTextProperty);
        set => SetValue(PlaceholderTextProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (_inner is not null)
        {
            _inner.PasswordChanged -= OnInnerPasswordChanged;
        }

        _inner = GetTemplateChild("PART_PasswordBox") as System.Windows.Controls.PasswordBox;
        if (_inner is not null)
        {
            _inner.Password = Password;
            _inner.PasswordChanged += OnInnerPasswordChanged;
        }
    }

    private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var box = (PasswordBox)d;
        var password = e.NewValue as string ?? string.Empty;
        if (box._inner is not null && box._inner.Password != password)
        {
            box._inner.Password = password;
        }

        box.PasswordChanged?.Invoke(box, new RoutedEventArgs());
    }

    private void OnInnerPasswordChanged(object sender, RoutedEventArgs e)
    {
        // Typing lands here; a value that came from Password itself is equal and changes nothing.
        SetCurrentValue(PasswordProperty, _inner!.Password);
    }
}
