/*
 * Status bar user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SeldeVia.StrategyMonitor.Desktop.Controls;

/// <summary>
/// AppStatusBar.xaml 的互動邏輯
/// </summary>
public partial class AppStatusBar : UserControl
{
	public AppStatusBar()
	{
		InitializeComponent();
	}
}
