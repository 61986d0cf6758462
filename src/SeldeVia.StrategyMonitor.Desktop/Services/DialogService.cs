/*
 * Opens windows and a folder picker for the caller: each generic method resolves the window type
 * from the dependency-injection container and then shows it modally, activates it or closes it.
 * Which instance is returned depends on how the type is registered. SelectDirectory uses a Windows
 * API Code Pack folder dialog and always returns a path string.
 */
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop.Services;

internal sealed class DialogService : IDialogService
{
    private readonly IServiceProvider _serviceProvider;

    public DialogService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public void ShowDialog<TDialog>() where TDialog : Window
    {
        // ShowDialog blocks until the resolved window closes.
        _serviceProvider.GetRequiredService<TDialog>().ShowDialog();
    }

    public string SelectDirectory(string initialPath)
    {
        WindowsAPICodePack.Dialogs.CommonOpenFileDialog dialog = new() {
            Title = "請選擇監控目錄",
            IsFolderPicker = true,
            AllowNonFileSystemItems = true,
            EnsurePathExists = true,
            Multiselect = false,
            ShowPlacesList = true,
            InitialDirectory = initialPath
        };
        // Blocks until the user confirms or cancels the folder dialog.
        var result = dialog.ShowDialog();

        // On cancel, returns the starting path unchanged, so callers keep their previous
        // directory.
        return result == WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok 
            ? dialog.FileName 
            : initialPath;
    }

    public void Activate<TDialog>() where TDialog : Window
    {
        _serviceProvider.GetRequiredService<TDialog>().Activate();
    }

    public void CloseDialog<TDialog>() where TDialog : Window
    {
        _serviceProvider.GetRequiredService<TDialog>().Close();
    }
}
