/*
 * Event record with no data; its type alone signals reconnection.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain.Events.Brokerages;

public sealed record BrokerageReconnectingDomainEvent : DomainEvent
{

}
