/*
 * Tracks one file's path and an observable status message for display, starting at the ready text;
 * the helper methods write fixed or formatted messages through WithMessage, which callers compare
 * as text to sort results.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SeldeVia.StrategyMonitor.Desktop.Models;

public sealed partial class FileModel : ObservableObject
{
    [ObservableProperty]
    private string _message = "就緒";

    public string Path { get; set; } = string.Empty;

    [ObservableProperty]
    private FileStatus _status;

    public void UploadSuccess()
    {
        WithMessage("成功");
    }

    public void NoContent()
    {
        WithMessage("空白檔案");
    }

    public void FailToUpload(string errorMessage)
    {
        WithMessage($"上傳失敗: {errorMessage}");
    }

    public void TooLarge(int megaBytes)
    {
        WithMessage($"檔案超過限制大小 {megaBytes}MB");
    }

    internal void WithMessage(string message)
    {
        // Assigning the generated property, not the field, raises change notification so bound
        // views update.
        Message = message;
    }
}
