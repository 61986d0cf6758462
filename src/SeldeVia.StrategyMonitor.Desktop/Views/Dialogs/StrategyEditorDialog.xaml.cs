/*
 * Runs the strategy editor dialog on a StrategyEditorViewModel, either blank in Create mode or,
 * through the second constructor, filled from an existing StrategyModel in Edit mode. The view
 * model's Cancelled event closes the window, and instruments load once the window has loaded.
 */
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;

public partial class StrategyEditorDialog : Window
{
    private readonly StrategyEditorViewModel _viewModel;
    public StrategyEditorDialog(StrategyEditorViewModel viewModel)
    {
        InitializeComponent();

        viewModel.Cancelled += OnCanceled;

        DataContext = _viewModel = viewModel;

        _viewModel.EditorMode = EditorMode.Create;
    }

    /// <summary>
    /// Chains to the first constructor, which sets Create mode, so EditorMode must be set to Edit
    /// at the end to override it.
    /// </summary>
    public StrategyEditorDialog(StrategyEditorViewModel viewModel, StrategyModel strategy) : this(viewModel)
    {
        Title = $"策略編輯器: {strategy.Id}";

        // The strategy name box becomes read-only in Edit mode.
        StrategyName.IsReadOnly = true;

        _viewModel.Id = strategy.Id;
        _viewModel.Name = strategy.Name;
        _viewModel.DisplayName = strategy.DisplayName;
        _viewModel.Description = strategy.Description;
        _viewModel.Symbol = strategy.Symbol;
        _viewModel.BarInterval = strategy.BarInterval;
        _viewModel.InitialCapital = strategy.InitialCapital;
        _viewModel.MaxContracts = strategy.MaxContracts;
        _viewModel.Resolution = strategy.Resolution;
        _viewModel.Currency = strategy.Currency;

        _viewModel.EditorMode = EditorMode.Edit;
    }

    private void OnCanceled() => Close();

    private async void Window_Loaded(object sender, RoutedEventArgs e) => await _viewModel.LoadInstrumentsAsync();
}
