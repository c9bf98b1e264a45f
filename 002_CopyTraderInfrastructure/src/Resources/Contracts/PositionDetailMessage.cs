/*
 * Holds one open position's figures for Newtonsoft.Json; every property must be set at
 * construction, though MarketPrice and Pnl may be null.
 */
using Newtonsoft.Json;

namespace CopyTrader.Infrastructure.Resources.Contracts;

public sealed record PositionDetailMessage
{
    public required string Symbol { get; init; }

    public required int Qty { get; init; }

    public required decimal AveragePrice { get; init; }

    public required decimal? MarketPrice { get; init; }

    public required decimal? Pnl { get; init; }

    /// <summary>
    /// Fixes the JSON key to lowercase datetime for both reading and writing.
    /// </summary>
    [JsonProperty("datetime")]
    public required DateTimeOffset DateTime { get; init; }
}
