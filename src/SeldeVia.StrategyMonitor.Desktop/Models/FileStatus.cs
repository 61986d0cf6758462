/*
 * Enumerates five file states: pending, uploaded, two failure kinds, no content.
 */
namespace SeldeVia.StrategyMonitor.Desktop.Models;

public enum FileStatus
{
	Pending,
	Uploaded,
	UploadFailed,
	UploadFailed_StrategyNotFound,
	NoContent,
}
