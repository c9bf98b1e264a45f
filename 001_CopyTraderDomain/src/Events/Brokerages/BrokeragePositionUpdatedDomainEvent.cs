/*
 * Event record describing one position's state in an account; every property is required, so each
 * initializer must set all six.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain.Events.Brokerages;

public sealed record BrokeragePositionUpdatedDomainEvent : DomainEvent
{
    public required string AccountId { get; init; }
    public required PositionSide Side { get; init; }
    public required string Symbol { get; init; }
    public required decimal AveragePrice { get; init; }
    public required decimal Quantity { get; init; }
    public required decimal UnrealizedPnl { get; init; }
}
