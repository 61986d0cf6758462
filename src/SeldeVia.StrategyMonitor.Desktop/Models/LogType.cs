/*
 * Four log severity levels, numbered in order from Debug to Error.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Models
{
	public enum LogType
	{
		Debug,
		Information,
		Warning,
		Error,
	}
}
