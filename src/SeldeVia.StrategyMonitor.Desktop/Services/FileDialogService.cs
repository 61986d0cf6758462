/*
 * Shows the standard open-file dialog so the user can pick one or more .history or .csv files, and
 * returns their full paths or an empty sequence when nothing is chosen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;

namespace SeldeVia.StrategyMonitor.Desktop.Services;

public interface IFileDialogService
{
    IEnumerable<string> SelectFiles();
}

internal sealed class FileDialogService : IFileDialogService
{
    public IEnumerable<string> SelectFiles()
    {
        var dialog = new OpenFileDialog
        {
            Multiselect = true,
            Filter = "All Supported Files (*.history;*.csv)|*.history;*.csv|History Files (*.history)|*.history|CSV Files (*.csv)|*.csv"
        };

        // ShowDialog returns a nullable bool, so comparing with true treats both cancel and null
        // as no selection and returns an empty array instead of null.
        return dialog.ShowDialog() == true ? dialog.FileNames : Array.Empty<string>();
    }
}
