using System.Collections.Concurrent;
using SeldeVia.StrategyMonitor.Infrastructure.Diagnostics.Messages;

namespace SeldeVia.StrategyMonitor.Infrastructure.Updates.Hosting;

/// <summary>
/// 啟動期(UI 尚未就緒時)收集的對話框,待主視窗載入後依序出列顯示。
/// </summary>
public sealed class StartupDialogQueue
{
    private readonly ConcurrentQueue<StartupDialogKind> _queue = new();

    public void Enqueue(StartupDialogKind kind) => _queue.Enqueue(kind);

    public bool TryDequeue(out StartupDialogKind kind) => _queue.TryDequeue(out kind);
}
