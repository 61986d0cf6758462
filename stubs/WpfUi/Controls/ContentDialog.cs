// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Wpf.Ui.Controls;

public enum ContentDialogButton
{
    Primary,
    Secondary,
    Close,
}

public enum ContentDialogResult
{
    /// <summary>Closed by the close button.</summary>
    None,
    Primary,
    Secondary,
}

public class ContentDialogClosingEventArgs : EventArgs
{
    public ContentDialogClosingEventArgs(ContentDialogResult result)
    {
        Result = result;
    }

    /// <summary>The button that was chosen.</summary>
    public ContentDialogResult Result { get; }

    /// <summary>Set to keep the dialog open.</summary>
    public bool Cancel { get; set; }
}

/// <summary>
/// A dialog laid as an overlay over its <see cref="DialogHost"/>: title, content and up to three
/// buttons (a button whose text is empty is hidden). A button raises <see cref="Closing"/> with its
/// result; unless a handler cancels, the dialog leaves the host and <see cref="ShowAsync"/> returns
/// that result.
/// </summary>
[TemplatePart(Name = "PART_PrimaryButton", Type = typeof(ButtonBase))]
[TemplatePart(Name = "PART_SecondaryButton", Type = typeof(ButtonBase))]
[TemplatePart(Name = "PART_CloseButton", Type = typeof(ButtonBase))]
public class ContentDialog : ContentControl
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        nameof(Title), typeof(object), typeof(ContentDialog), new PropertyMetadata(null));

    public static readonly DependencyProperty PrimaryButtonTextProperty = DependencyProperty.Register(
        nameof(PrimaryButtonText), typeof(string), typeof(ContentDialog), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty SecondaryButtonTextProperty = DependencyProperty.Register(
        nameof(SecondaryButtonText), typeof(string), typeof(ContentDialog), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty CloseButtonTextProperty = DependencyProperty.Register(
        nameof(CloseButtonText), typeof(string), typeof(ContentDialog), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty DefaultButtonProperty = DependencyProperty.Register(
        nameof(DefaultButton), typeof(ContentDialogButton), typeof(ContentDialog), new PropertyMetadata(ContentDialogButton.Primary));

    private TaskCompletionSource<ContentDialogResult>? _shown;

    static ContentDialog()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentDialog), new FrameworkPropertyMetadata(typeof(ContentDialog)));
    }

    /// <summary>Raised when a button is chosen, before the dialog closes.</summary>
    public event Action<ContentDialog, ContentDialogClosingEventArgs>? Closing;

    public object? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string PrimaryButtonText
    {
        get => (string)GetValue(PrimaryButtonTextProperty);
        set => SetValue(PrimaryButtonTextProperty, value);
    }

    public string SecondaryButtonText
    {
        get => (string)GetValue(SecondaryButtonTextProperty);
        set => SetValue(SecondaryButtonTextProperty, value);
    }

    public string CloseButtonText
    {
        get => (string)GetValue(CloseButtonTextProperty);
        set => SetValue(CloseButtonTextProperty, value);
    }

    public ContentDialogButton DefaultButton
    {
        get => (ContentDialogButton)GetValue(DefaultButtonProperty);
        set => SetValue(DefaultButtonProperty, value);
    }

    /// <summary>The presenter the dialog is shown in.</summary>
    public ContentPresenter? DialogHost { get; set; }

    /// <summary>
    /// Shows the dialog in <see cref="DialogHost"/>, after any dialog already shown there has
    /// closed, and returns the chosen result. Cancelling the token closes the dialog and cancels the task.
    /// </summary>
    public async Task<ContentDialogResult> ShowAsync(CancellationToken cancellationToken = default)
    {
        var host = DialogHost ?? throw new InvalidOperationException("The ContentDialog has no DialogHost.");
        while (host.Content is ContentDialog { _shown: { } other } shown && shown != this)
        {
            try
            {
                await other.Task;
            }
            catch (OperationCanceledException)
            {
            }
        }

        cancellationToken.ThrowIfCancellationRequested();
        var shownNow = new TaskCompletionSource<ContentDialogResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        _shown = shownNow;
        host.Content = this;
        Loaded += FocusFirst;
        using (cancellationToken.Register(() => Dispatcher.Invoke(() =>
        {
            RemoveFromHost();
            shownNow.TrySetCanceled(cancellationToken);
        })))
        {
            return await shownNow.Task;
        }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        Wire("PART_PrimaryButton", ContentDialogResult.Primary);
        Wire("PART_SecondaryButton", ContentDialogResult.Secondary);
        Wire("PART_CloseButton", ContentDialogResult.None);
    }

    private void Wire(string partName, ContentDialogResult result)
    {
        if (GetTemplateChild(partName) is ButtonBase button)
        {
            button.Click += (_, _) => OnButtonChosen(result);
        }
    }

    private void OnButtonChosen(ContentDialogResult result)
    {
        var args = new ContentDialogClosingEventArgs(result);
        Closing?.Invoke(this, args);
        if (args.Cancel)
        {
            return;
        }

        RemoveFromHost();
        _shown?.TrySetResult(result);
    }

    private void RemoveFromHost()
    {
        Loaded -= FocusFirst;
        if (DialogHost is { } host && host.Content == this)
        {
            host.Content = null;
        }
    }

    private void FocusFirst(object sender, RoutedEventArgs e)
    {
        // Keyboard focus inside the dialog lets Enter and Esc reach its default and close buttons.
        MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
    }
}
