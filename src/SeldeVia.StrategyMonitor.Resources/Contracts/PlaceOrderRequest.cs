/*
 * Immutable order payload for JSON, with every property required, so each must be set when the
 * record is created.
 */
using System.Text.Json.Serialization;

namespace SeldeVia.StrategyMonitor.Resources.Contracts
{
    public sealed record PlaceOrderRequest
    {
        public required string Symbol { get; init; }

        public required decimal Price { get; init; }

        /// <summary>
        /// System.Text.Json uses the key "qty" for this property, not its name.
        /// </summary>
        [JsonPropertyName("qty")]
        public required int Quantity { get; init; }

        /// <summary>
        /// Serialized under the key "bs".
        /// </summary>
        [JsonPropertyName("bs")]
        public required string TradeType { get; init; }

        public required string PositionType { get; init; }

        public required string OrderType { get; init; }

        public required string TimeInForce { get; init; }
    }
}
