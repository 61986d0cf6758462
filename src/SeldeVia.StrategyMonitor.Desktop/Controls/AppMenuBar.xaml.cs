/*
 * Code-behind for the menu bar control, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SeldeVia.StrategyMonitor.Desktop.Controls;

public partial class AppMenuBar : UserControl
{
    public AppMenuBar()
    {
        InitializeComponent();
    }
}
