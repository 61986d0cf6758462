/*
 * Toolbar user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace SeldeVia.StrategyMonitor.Desktop.Controls;

/// <summary>
/// AppToolBar.xaml 的互動邏輯
/// </summary>
public partial class AppToolBar : UserControl
{
	public AppToolBar()
	{
		InitializeComponent();
	}
}
