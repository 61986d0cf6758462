/*
 * Shows, hides and activates windows chosen by their Window subtype, not by instance.
 */
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Services;

public interface IWindowService
{
	void ShowWindow<TWindow>() where TWindow : Window;
	void HideWindow<TWindow>() where TWindow : Window;
	void ActivateWindow<TWindow>() where TWindow : Window;
}
