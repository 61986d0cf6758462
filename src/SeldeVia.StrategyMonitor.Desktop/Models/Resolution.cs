/*
 * Time units from seconds to days, with underlying values zero to three.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Models
{
	public enum Resolution
	{
		Seconds,
		Minutes,
		Hours,
		Days
	}
}
