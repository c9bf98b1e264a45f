/*
 * Event record carrying only the identifier of an executed order.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain.Events.Brokerages;

public sealed record BrokerageOrderExecutedDomainEvent : DomainEvent
{
    public required string OrderId { get; init; }
}
