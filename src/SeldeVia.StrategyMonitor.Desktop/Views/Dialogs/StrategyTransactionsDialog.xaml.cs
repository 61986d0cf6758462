/*
 * Shows a strategy's transactions: the constructor titles the window with the strategy name and
 * gives its Id to the view model, and the Loaded handler then reloads transactions for that Id.
 */
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;

public partial class StrategyTransactionsDialog : Window
{
    private readonly StrategyTransactionsViewModel _viewModel;

    public StrategyTransactionsDialog(
        StrategyTransactionsViewModel viewModel,
        StrategyModel strategy)
    {
        InitializeComponent();

        DataContext = _viewModel = viewModel;

        Title = $"策略 {strategy.Name} 成交明細";

        viewModel.StrategyId = strategy.Id;
    }

    private async void Window_Loaded(object sender, RoutedEventArgs e)
        => await _viewModel.ReloadTransactionsAsync();
}
