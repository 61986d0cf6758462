using SeldeVia.StrategyMonitor.Modules.Abstractions.Updates;

namespace SeldeVia.StrategyMonitor.Infrastructure.Updates;

/// <summary>
/// 背景更新檢查發現較新版本時送出。
/// </summary>
public sealed record UpdateAvailableMessage(UpdateInfo Info);
