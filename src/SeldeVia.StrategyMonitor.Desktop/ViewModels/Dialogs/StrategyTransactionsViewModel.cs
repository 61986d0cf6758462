using System.Collections.ObjectModel;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SeldeVia.StrategyMonitor.Desktop.Helpers;
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Resources;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

public sealed partial class StrategyTransactionsViewModel : ObservableRecipient
{
    private readonly IResourceService _resourceService;

    public ObservableCollection<TransactionModel> Transactions { get; set; } = new();

    [ObservableProperty]
    private int _strategyId;

    /// <summary>
    /// The default range covers the last 90 days up to one hour ahead.
    /// </summary>
    [ObservableProperty]
    private DateTime _startDate = DateTime.Now.AddDays(-90);

    [ObservableProperty]
    private DateTime _endDate = DateTime.Now.AddHours(1);

    public StrategyTransactionsViewModel(
        IUserSettingsStorageManager userSettingsStorageManager,
        ICurrentUser currentUser,
        IResourceService resourceService)
    {
        var userSettings = userSettingsStorageManager.Read();
        _resourceService = resourceService
            .WithBaseAddress(userSettings.Value.StrategyCenterUrl)
            .WithBearerToken(currentUser.Current?.AccessToken);

        // Reloads start on the UI thread and come back to it after the request, so the collection
        // changes there; this lock lets WPF bindings read it safely should it change elsewhere.
        BindingOperations.EnableCollectionSynchronization(Transactions, new object());
    }

    [RelayCommand]
    public async Task ReloadTransactionsAsync()
    {
        // The list is cleared before the request, so a failed load leaves it empty rather than
        // showing the previous range.
        Transactions.Clear();

        var transactionsResult = await _resourceService.ListStrategyTransactionsAsync(StrategyId, StartDate, EndDate);

        if (transactionsResult.IsFailure)
        {
            MessageBox.ShowFailureResult(transactionsResult);
            return;
        }

        var transactionModels = transactionsResult.Value.Data
            .Select(t =>
            {
                return TransactionModelMapping.ToTransactionModel(t);
            });

        foreach (var transactionModel in transactionModels)
        {
            Transactions.Add(transactionModel);
        }
    }

    partial void OnStartDateChanged(DateTime value)
    {
        // The reload runs as the command, so the setter returns at once and the window stays
        // responsive; the list follows the new dates when the request completes.
        ReloadTransactionsCommand.Execute(null);
    }

    partial void OnEndDateChanged(DateTime value)
    {
        ReloadTransactionsCommand.Execute(null);
    }
}
