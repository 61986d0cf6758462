/*
 * Hosts the settings view model as its data context and closes itself when the view model invokes
 * Closed.
 */
using System;
using System.Windows;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Dialogs;

public partial class SettingsDialog : Window
{
    private readonly SettingsViewModel _viewModel;

    public SettingsDialog(SettingsViewModel viewModel)
    {
        InitializeComponent();

        viewModel.Closed += Close;
        DataContext = _viewModel = viewModel;
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
    }
}
