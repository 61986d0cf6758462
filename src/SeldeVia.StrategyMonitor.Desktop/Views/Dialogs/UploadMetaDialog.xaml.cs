/*
 * Window whose code-behind only builds the XAML content and sets the injected
 * UploadMetaDialogViewModel as its DataContext.
 */
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;

public partial class UploadMetaDialog : Window
{
    private readonly UploadMetaDialogViewModel _viewModel;

    public UploadMetaDialog(UploadMetaDialogViewModel viewModel)
    {
        InitializeComponent();

        DataContext = _viewModel = viewModel;
    }
}
