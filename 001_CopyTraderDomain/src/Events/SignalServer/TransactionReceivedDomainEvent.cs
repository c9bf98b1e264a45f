/*
 * A strategy's transaction as sent by the signal server.
 */
namespace CopyTrader.Domain.Events.SignalServer;

public sealed record TransactionReceivedDomainEvent : DomainEvent
{
    public required int StrategyId { get; init; }
    public required Transaction Transaction { get; init; }
}
