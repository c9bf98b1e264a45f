/*
 * Position update for one strategy; Positions is any sequence, possibly built lazily.
 */
namespace CopyTrader.Domain.Events.SignalServer;

public sealed record PositionDetailReceivedDomainEvent : DomainEvent
{
    public required int StrategyId { get; init; }
    public required IEnumerable<StrategyPosition> Positions { get; init; }
}
