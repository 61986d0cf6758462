/*
 * Window whose code-behind only builds the XAML content and binds it to the injected
 * UploadHistoryDialogViewModel, kept in a field.
 */
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;

public partial class UploadHistoryDialog : Window
{
    private readonly UploadHistoryDialogViewModel _viewModel;

    public UploadHistoryDialog(UploadHistoryDialogViewModel viewModel)
    {
        InitializeComponent();

        DataContext = _viewModel = viewModel;
    }
}
