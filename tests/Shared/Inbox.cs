using System.Collections.Concurrent;
using CommunityToolkit.Mvvm.Messaging;

namespace SeldeVia.StrategyMonitor.Tests;

/// <summary>
/// Collects every message of one type that the messenger delivers.
/// </summary>
public sealed class Inbox<T> where T : class
{
    public ConcurrentQueue<T> Items { get; } = new();

    public Inbox(IMessenger messenger) => messenger.Register<Inbox<T>, T>(this, (r, m) => r.Items.Enqueue(m));
}
