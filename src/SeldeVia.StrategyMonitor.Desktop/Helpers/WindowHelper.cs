/*
 * Provides blocking UI helpers: a folder picker that returns a directory path, and message boxes
 * titled for success or failure. Each call returns only after the user closes the dialog.
 */
using System.Windows;
using WindowsAPICodePack.Dialogs;

namespace SeldeVia.StrategyMonitor.Desktop.Helpers;

public static class WindowHelper
{
    public static string SelectDirectory(string initialPath)
    {
        // Folder-picker mode with single selection means FileName holds the one chosen directory.
        // EnsurePathExists keeps the dialog from accepting a path that does not exist.
        var openFileDialog = new CommonOpenFileDialog
        {
            Title = "請選擇監控目錄",
            IsFolderPicker = true,
            AllowNonFileSystemItems = true,
            EnsurePathExists = true,
            Multiselect = false,
            ShowPlacesList = true,
            InitialDirectory = initialPath,
        };

        // Cancelling returns the initial path, so callers cannot tell a cancel from picking the
        // same folder.
        return openFileDialog.ShowDialog() == CommonFileDialogResult.Ok
            ? openFileDialog.FileName
            : initialPath;
    }

    public static class Messages
    {
        public static void SuccessfulOperation(string message)
        {
            System.Windows.MessageBox.Show(message, "操作成功", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void FailureOperation(string message)
        {
            System.Windows.MessageBox.Show(message, "操作失敗", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
