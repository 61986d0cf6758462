/*
 * Supplies the update errors: unexpected when the app is not installed, not-found when no update
 * exists.
 */
using SeldeVia.SharedKernel;

#nullable enable
namespace SeldeVia.StrategyMonitor.Updates;

/// <summary>
/// Each property read builds a new Error.
/// </summary>
internal static class UpdateErrors
{
    /// <summary>未安裝的錯誤</summary>
    internal static Error NotInstalled => Error.Unexpected("應用程式未安裝");
    /// <summary>沒有更新的錯誤</summary>
    internal static Error NoUpdates => Error.NotFound("沒有可用的更新");
}
