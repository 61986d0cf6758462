using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

/// <summary>
/// Tells the strategy editor whether it is creating a new strategy or changing an existing one.
/// </summary>
public enum EditorMode
{
	Create,
	Edit,
}
