/*
 * Raised when the brokerage connection is up, naming the signed-in user.
 */
namespace CopyTrader.Domain.Events.Brokerages;

public sealed record BrokerageConnectedDomainEvent : DomainEvent
{
    public required string UserId { get; init; }
}
