/*
 * Lets view models show, hide, close, activate or retitle a window chosen by its type rather than
 * by an instance.
 */
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop;

public interface IWindowService
{
    void SetWindowTitle<TWindow>(string title) where TWindow : Window;

    void Show<TWindow>() where TWindow : Window;

    void Activate<TWindow>() where TWindow : Window;

    void Close<TWindow>() where TWindow : Window;

    void Hide<TWindow>() where TWindow : Window;
}
