// Stand-in for the WPF-UI library (Wpf.Ui), written from the Strategy Monitor's callers; not the library's own code.
using Wpf.Ui.Controls;

namespace Wpf.Ui;

public interface ISnackbarService
{
    void SetSnackbarPresenter(SnackbarPresenter contentPresenter);

    /// <summary>Shows a snackbar in the presenter for <paramref name="timeout"/>; it replaces the one shown.</summary>
    void Show(string title, string message, ControlAppearance appearance, object? icon, TimeSpan timeout);
}

public class SnackbarService : ISnackbarService
{
    private SnackbarPresenter? _presenter;

    public void SetSnackbarPresenter(SnackbarPresenter contentPresenter)
    {
        _presenter = contentPresenter;
    }

    public void Show(string title, string message, ControlAppearance appearance, object? icon, TimeSpan timeout)
    {
        var presenter = _presenter ?? throw new InvalidOperationException("SetSnackbarPresenter has not been called.");
        presenter.Dispatcher.Invoke(() => presenter.Show(
            new Snackbar { Title = title, Content = message, Appearance = appearance, Icon = icon },
            timeout));
    }
}
