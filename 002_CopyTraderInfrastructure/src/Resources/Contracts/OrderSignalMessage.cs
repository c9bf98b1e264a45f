/*
 * Payload of an OrderSignalReceived push; the JsonProperty attribute binds the lowercase
 * "datetime" key to DateTime under Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace CopyTrader.Infrastructure.Resources.Contracts;

public sealed record OrderSignalMessage
{
    public required int StrategyId { get; init; }
    public required string Symbol { get; init; }
    public required int Qty { get; init; }
    public required string Bs { get; init; }
    public required decimal Price { get; init; }
    [JsonProperty("datetime")]
    public required DateTime DateTime { get; init; }
}
