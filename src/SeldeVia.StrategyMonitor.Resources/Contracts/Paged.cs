/*
 * Wraps a sequence of items of type T under Data.
 */
using System.Collections.Generic;

namespace SeldeVia.StrategyMonitor.Resources.Contracts
{
    public sealed record Paged<T>
    {
        public required IEnumerable<T> Data { get; init; }
    }
}
