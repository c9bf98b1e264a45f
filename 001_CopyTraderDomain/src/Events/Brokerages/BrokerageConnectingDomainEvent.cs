/*
 * Event record with no data; its type alone signals the brokerage state.
 */
namespace CopyTrader.Domain.Events.Brokerages;

public sealed record BrokerageConnectingDomainEvent : DomainEvent
{
}
