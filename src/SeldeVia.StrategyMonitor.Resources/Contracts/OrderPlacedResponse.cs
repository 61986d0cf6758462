/*
 * Record of a placed order as read through Newtonsoft.Json, where JsonProperty attributes map
 * several properties to JSON names that differ from their C# names.
 */
using System;
using Newtonsoft.Json;

namespace SeldeVia.StrategyMonitor.Resources.Contracts
{
    public sealed record OrderPlacedResponse
    {
        public required int Id { get; init; }

        public required int StrategyId { get; init; }

        public required string Symbol { get; init; }

        public required decimal Price { get; init; }

        [JsonProperty("createdDatetime")]
        public required DateTimeOffset CreatedTime { get; init; }

        /// <summary>
        /// Required yet nullable: an initializer must assign it, but null is an allowed value.
        /// </summary>
        [JsonProperty("dealedDatetime")]
        public required DateTimeOffset? DealedTime { get; init; }

        /// <summary>
        /// Quantity is decimal here, whereas ExecutionNotification holds Qty as int.
        /// </summary>
        [JsonProperty("qty")]
        public required decimal Quantity { get; init; }

        [JsonProperty("bs")]
        public required string TradeType { get; init; }

        public required string Status { get; init; }

        public required string PositionType { get; init; }
        
        public required string OrderType { get; init; }

        public required string TimeInForce { get; init; }
    }
}
