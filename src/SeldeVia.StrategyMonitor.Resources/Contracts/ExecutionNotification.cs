/*
 * Immutable record of one execution for a strategy's order, with its price, commission, tax, time,
 * quantity and symbol all required at creation.
 */
using System;
using Newtonsoft.Json;

namespace SeldeVia.StrategyMonitor.Resources.Contracts
{
    public sealed record ExecutionNotification
    {
        public required long Id { get; init; }
        public required int StrategyId { get; init; }
        public required long InternalOrderId { get; init; }
        public required decimal Price { get; init; }
        public required decimal Commission { get; init; }
        public required decimal Tax { get; init; }
        public required DateTimeOffset Datetime { get; init; }
        public required int Qty { get; init; }
        public required string Bs { get; init; }
        public required string PositionType { get; init; }
        public required string Symbol { get; init; }

        /// <summary>
        /// Unlike the members above, these two are optional and settable, so they can stay null at
        /// creation and be filled in later, which also changes record equality.
        /// </summary>
        public string? StrategyName { get; set; }
        public string? DisplayName { get; set; }
    }
}
