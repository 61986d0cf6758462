/*
 * Immutable description of an update: both versions, markdown notes, package size and source URI.
 */
namespace SeldeVia.StrategyMonitor.Modules.Abstractions.Updates;

public sealed record UpdateInfo(
    string CurrentVersion,
    string LatestVersion,
    string ReleaseNotesMarkdown,
    long PackageSizeBytes,
    Uri SourceUri);
