using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SeldeVia.StrategyMonitor.Domain.Converter;
using SeldeVia.StrategyMonitor.Domain.Model;
using SeldeVia.StrategyMonitor.Domain.Model.Messages;
using SeldeVia.StrategyMonitor.Domain.ValueObjects;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

/// <summary>
/// Tells the parameter editor whether it is creating new parameters or changing existing ones.
/// </summary>
public enum EditorMode
{
	Create,
	Edit,
}
