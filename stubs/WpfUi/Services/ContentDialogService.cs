// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace Wpf.Ui;

public interface IContentDialogService
{
    /// <summary>The presenter that dialogs without a host of their own are shown in.</summary>
    void SetDialogHost(ContentPresenter dialogHost);

    /// <summary>
    /// Shows <paramref name="dialog"/> in its host (see <see cref="ContentDialog.ShowAsync"/>) and
    /// returns the result its <see cref="ContentDialog.Closing"/> was raised with.
    /// </summary>
    Task<ContentDialogResult> ShowAsync(ContentDialog dialog, CancellationToken cancellationToken);
}

public class ContentDialogService : IContentDialogService
{
    private ContentPresenter? _dialogHost;

    public void SetDialogHost(ContentPresenter dialogHost)
    {
        _dialogHost = dialogHost;
    }

    public Task<ContentDialogResult> ShowAsync(ContentDialog dialog, CancellationToken cancellationToken)
    {
        dialog.DialogHost ??= _dialogHost ?? throw new InvalidOperationException("SetDialogHost has not been called.");
        return dialog.ShowAsync(cancellationToken);
    }
}
