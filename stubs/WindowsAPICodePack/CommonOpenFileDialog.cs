// Stand-in for the WindowsAPICodePack library (WindowsAPICodePack.Dialogs), written from the Strategy
// Monitor's callers (Helpers/WindowHelper.cs, Services/DialogService.cs); not the library's own code.
// It opens WPF's own folder or file dialog.
using Microsoft.Win32;

namespace WindowsAPICodePack.Dialogs;

public enum CommonFileDialogResult
{
    None,
    Ok,
    Cancel,
}

/// <summary>
/// A folder picker (<see cref="IsFolderPicker"/>) over <see cref="OpenFolderDialog"/>, else a file
/// picker over <see cref="OpenFileDialog"/>. <see cref="AllowNonFileSystemItems"/> and
/// <see cref="ShowPlacesList"/> have no counterpart there: both dialogs list file-system items only
/// and always show the places list.
/// </summary>
public class CommonOpenFileDialog
{
    public string? Title { get; set; }

    public bool IsFolderPicker { get; set; }

    public bool AllowNonFileSystemItems { get; set; }

    public bool EnsurePathExists { get; set; }

    public bool Multiselect { get; set; }

    public bool ShowPlacesList { get; set; }

    public string? InitialDirectory { get; set; }

    /// <summary>The chosen folder or file (the first one when several were chosen).</summary>
    public string FileName { get; private set; } = string.Empty;

    public CommonFileDialogResult ShowDialog()
    {
        CommonItemDialog dialog = IsFolderPicker
            ? new OpenFolderDialog { Multiselect = Multiselect }
            : new OpenFileDialog { Multiselect = Multiselect, CheckPathExists = EnsurePathExists, CheckFileExists = EnsurePathExists };
        dialog.Title = Title;
        dialog.InitialDirectory = InitialDirectory;

        if (dialog.ShowDialog() != true)
        {
            return CommonFileDialogResult.Cancel;
        }

        FileName = dialog is OpenFolderDialog folderDialog ? folderDialog.FolderName : ((OpenFileDialog)dialog).FileName;
        return CommonFileDialogResult.Ok;
    }
}
