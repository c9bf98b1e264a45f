/*
 * Order signal for one strategy and symbol; its DateTime holds no offset, unlike the base
 * OccurredTime.
 */
namespace CopyTrader.Domain.Events.SignalServer;

public sealed record OrderSignalReceivedDomainEvent : DomainEvent
{
    public required int StrategyId { get; init; }
    public required TradeType TradeType { get; init; }
    public required string Symbol { get; init; }
    public required int Quantity { get; init; }
    public required DateTime DateTime { get; init; }
}
