using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;

public partial class ColumnSettingsDialog : Window
{
    private readonly ColumnSettingsDialogViewModel _viewModel;

    public ColumnSettingsDialog(ColumnSettingsDialogViewModel viewModel)
    {
        InitializeComponent();

        DataContext = _viewModel = viewModel;

        // Checkboxes start from the saved settings each time the dialog opens.
        _viewModel.Load();
    }

    /// <summary>
    /// DialogResult true tells the caller to reload the visible columns; cancel leaves them as saved.
    /// </summary>
    private void Save_Click(object sender, RoutedEventArgs e)
    {
        _viewModel.Persist();
        DialogResult = true;
    }
}
