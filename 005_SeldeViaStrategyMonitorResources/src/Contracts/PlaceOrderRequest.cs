using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace SeldeVia.StrategyMonitor.Resources.Contracts
{
    public sealed record PlaceOrderRequest
    {
        public required string Symbol { get; init; }

        public required decimal Price { get; init; }

        /// <summary>
        /// Qty uses a System.Text.Json attribute while bs uses a Newtonsoft one, so each rename
        /// applies only under its own serializer.
        /// </summary>
        [JsonPropertyName("qty")]
        public required int Quantity { get; init; }

        [JsonProperty("bs")]
        public required string TradeType { get; init; }

        public required string PositionType { get; init; }

        public required string OrderType { get; init; }

        public required string TimeInForce { get; init; }
    }
}
