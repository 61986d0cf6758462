using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Desktop.Services;
using SeldeVia.StrategyMonitor.Desktop.ViewModels;
using SeldeVia.StrategyMonitor.Desktop.ViewModels.Pages;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SeldeVia.StrategyMonitor.Desktop.Views.Pages;

public sealed partial class StrategiesPage : Page
{
    private readonly StrategiesPageViewModel _viewModel;

    public StrategiesPage(StrategiesPageViewModel viewModel, IColumnSettingsService columnSettingsService)
    {
        DataContext = _viewModel = viewModel;

        InitializeComponent();

        viewModel.VisibleColumnsChanged += (_, _) => BuildColumns();
        viewModel.LogsAppended += (_, _) => ScrollLogsToEnd();

        // Raises VisibleColumnsChanged, which builds the first set of columns.
        viewModel.LoadVisibleColumns(columnSettingsService);
    }

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        if (DataContext is not IViewModel viewModel)
            return;

        // Loads the strategy list once; the refresh button loads it again.
        await viewModel.InitializeAsyncCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// Columns follow the registry's order; only those whose key is in VisibleColumnKeys are shown.
    /// </summary>
    private void BuildColumns()
    {
        StrategiesGrid.Columns.Clear();

        foreach (var column in StrategyColumnRegistry.All.Where(c => _viewModel.VisibleColumnKeys.Contains(c.Key)))
        {
            var binding = new Binding(column.BindingPath) { Mode = BindingMode.OneWay };
            if (column.StringFormat is not null)
                binding.StringFormat = column.StringFormat;
            if (column.TargetNullValue is not null)
                binding.TargetNullValue = column.TargetNullValue;

            StrategiesGrid.Columns.Add(new DataGridTextColumn
            {
                Header = column.Header,
                Binding = binding,
                Width = new DataGridLength(column.DefaultWidth),
                SortMemberPath = column.Key,
            });
        }
    }

    private void ScrollLogsToEnd()
    {
        if (LogList.Items.Count > 0)
            LogList.ScrollIntoView(LogList.Items[LogList.Items.Count - 1]);
    }
}
