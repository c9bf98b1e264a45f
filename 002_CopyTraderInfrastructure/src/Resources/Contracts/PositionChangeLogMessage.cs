/*
 * Record for a position change, linking to the previous log entry by PreviousLogId and holding the
 * position before and after; Newtonsoft.Json reads "datetime" into DateTime.
 */
using Newtonsoft.Json;

namespace CopyTrader.Infrastructure.Resources.Contracts;

public sealed record PositionChangeLogMessage
{
    public required Guid Id { get; init; }
    public required Guid PreviousLogId { get; init; }
    public required int StrategyId { get; init; }
    public required string Symbol { get; init; }
    public required int PreviousPosition { get; init; }
    public required int CurrentPosition { get; init; }
    public required decimal Price { get; init; }
    [JsonProperty("datetime")]
    public required DateTimeOffset DateTime { get; init; }
}
