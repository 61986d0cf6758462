/*
 * Shared contract for view models: a busy flag and an asynchronous initialization command.
 */
using CommunityToolkit.Mvvm.Input;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels;

public interface IViewModel
{
    bool IsBusy { get; }

    IAsyncRelayCommand InitializeAsyncCommand { get; }
}
