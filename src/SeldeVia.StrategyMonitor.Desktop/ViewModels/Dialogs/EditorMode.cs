using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

/// <summary>
/// Tells the parameter editor whether it is creating new parameters or changing existing ones.
/// </summary>
public enum EditorMode
{
	Create,
	Edit,
}
