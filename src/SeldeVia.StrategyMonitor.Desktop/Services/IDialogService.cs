/*
 * Dialog operations chosen by Window type, plus a directory picker returning a path string.
 */
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Services;

public interface IDialogService
{
	void ShowDialog<TDialog>() where TDialog : Window;
	string SelectDirectory(string initialPath);
	void Activate<TDialog>() where TDialog : Window;
	void CloseDialog<TDialog>() where TDialog : Window;
}
