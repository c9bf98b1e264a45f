/*
 * One account's balance in one currency as the brokerage reports it.
 */
namespace CopyTrader.Domain.Events.Brokerages;

public sealed record BrokerageAccountUpdatedDomainEvent : DomainEvent
{
    public required string AccountId { get; init; }
    public required string AccountName { get; init; }
    public required Currency Currency { get; init; }
    public required decimal Balance { get; init; }
    public required decimal UnrealizedPnl { get; init; }
    public required decimal Equity { get; init; }
}
