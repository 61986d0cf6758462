using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;

/// <summary>
/// 更新可用對話框的內容;由 <see cref="WrapInContentDialog"/> 包成 ContentDialog 交給 IContentDialogService 顯示。
/// </summary>
public partial class UpdateAvailableDialog : UserControl
{
    public UpdateAvailableDialog(UpdateAvailableDialogViewModel viewModel)
    {
        InitializeComponent();

        DataContext = viewModel;
    }

    /// <summary>
    /// Wraps the view in a ContentDialog. The download starts when the dialog closes on its primary
    /// button; a forced update offers no skip button.
    /// </summary>
    public static ContentDialog WrapInContentDialog(
        UpdateAvailableDialogViewModel viewModel,
        Func<CancellationToken, Task> startDownload)
    {
        var dialog = new ContentDialog
        {
            Title = "有可用的更新",
            Content = new UpdateAvailableDialog(viewModel),
            PrimaryButtonText = "立即更新",
            CloseButtonText = viewModel.IsForced ? string.Empty : "暫時跳過",
            DefaultButton = ContentDialogButton.Primary,
        };

        dialog.Closing += (sender, e) =>
        {
            if (e.Result == ContentDialogResult.Primary)
            {
                _ = startDownload(CancellationToken.None);
                return;
            }

            viewModel.SkipCommand.Execute(null);
        };

        return dialog;
    }
}
