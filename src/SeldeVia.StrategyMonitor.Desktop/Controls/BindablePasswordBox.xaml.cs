/*
 * Lets a password box's text be data-bound through the two-way BoundPassword dependency property.
 * Values set from the source are pushed into InnerPasswordBox by OnBoundPasswordChanged, and user
 * edits flow back through OnInnerPasswordChanged. The _isUpdatingFromSource flag stops the change
 * event raised by that push from being written straight back. Placeholder is copied into the inner
 * box's placeholder text.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace SeldeVia.StrategyMonitor.Desktop.Controls;

public sealed partial class BindablePasswordBox : UserControl
{
    public static readonly DependencyProperty BoundPasswordProperty =
        DependencyProperty.Register(
            nameof(BoundPassword),
            typeof(string),
            typeof(BindablePasswordBox),
            new FrameworkPropertyMetadata(
                defaultValue: string.Empty,
                flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                propertyChangedCallback: OnBoundPasswordChanged,
                coerceValueCallback: CoerceBoundPassword));

    public static readonly DependencyProperty PlaceholderProperty =
        DependencyProperty.Register(
            nameof(Placeholder),
            typeof(string),
            typeof(BindablePasswordBox),
            new PropertyMetadata(string.Empty, OnPlaceholderChanged));

    /// <summary>
    /// True only while the source value is being written into the inner box.
    /// </summary>
    private bool _isUpdatingFromSource;

    public BindablePasswordBox()
    {
        InitializeComponent();
    }

    public string BoundPassword
    {
        get => (string)GetValue(BoundPasswordProperty);
        set => SetValue(BoundPasswordProperty, value);
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (BindablePasswordBox)d;
        var newPassword = (string?)e.NewValue ?? string.Empty;

        // Equal values are skipped, so text that arrived from the inner box itself is not written
        // back into it.
        if (string.Equals(control.InnerPasswordBox.Password, newPassword, StringComparison.Ordinal))
        {
            return;
        }

        control._isUpdatingFromSource = true;
        try
        {
            control.InnerPasswordBox.Password = newPassword;
        }
        finally
        {
            // Cleared in finally so that a throwing setter cannot leave user edits ignored
            // forever.
            control._isUpdatingFromSource = false;
        }
    }

    private static object CoerceBoundPassword(DependencyObject d, object baseValue)
    {
        // Null or non-string values become "", so the BoundPassword getter never returns null.
        return baseValue as string ?? string.Empty;
    }

    private static void OnPlaceholderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is BindablePasswordBox control)
        {
            control.InnerPasswordBox.PlaceholderText = e.NewValue as string ?? string.Empty;
        }
    }

    private void OnInnerPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (_isUpdatingFromSource)
        {
            return;
        }

        // SetCurrentValue keeps an existing binding in place instead of replacing it with a local
        // value.
        SetCurrentValue(BoundPasswordProperty, InnerPasswordBox.Password);
    }
}
