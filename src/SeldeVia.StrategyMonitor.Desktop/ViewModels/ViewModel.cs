/*
 * Base for all view models. It supplies a logger, an initialization command that runs
 * InitializeAsync under busy tracking, and IsBusyFor. IsBusyFor marks the view model busy, logs
 * any failure, and rethrows it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Microsoft.Extensions.Logging;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels;

public abstract class ViewModel : ObservableObject, IViewModel
{
    /// <summary>
    /// A counter rather than a flag: overlapping IsBusyFor calls each add one, and IsBusy stays
    /// true until the last one finishes. Interlocked keeps the count exact across threads.
    /// </summary>
    private long _isBusy;

    protected ViewModel(ILogger<ViewModel> logger)
    {
        Logger = logger;
        InitializeAsyncCommand = new AsyncRelayCommand(
            async () => await IsBusyFor(InitializeAsync),
            AsyncRelayCommandOptions.FlowExceptionsToTaskScheduler);
    }

    public bool IsBusy => Interlocked.Read(in _isBusy) > 0L;

    public IAsyncRelayCommand InitializeAsyncCommand { get; }

    protected ILogger<ViewModel> Logger { get; }

    protected virtual Task InitializeAsync() => Task.CompletedTask;

    protected async Task IsBusyFor(Func<Task> unitOfWork)
    {
        Interlocked.Increment(ref _isBusy);
        OnPropertyChanged(nameof(IsBusy));

        try
        {
            // Cancellation is logged at information level and other failures as errors. Both are
            // rethrown, and the finally block always clears the busy mark.
            await unitOfWork();
        }
        catch (OperationCanceledException ex)
        {
            Logger.LogInformation(ex, "Operation was cancelled.");
            throw;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "An error occurred during the operation.");
            throw;
        }
        finally
        {
            Interlocked.Decrement(ref _isBusy);
            OnPropertyChanged(nameof(IsBusy));
        }
    }
}
