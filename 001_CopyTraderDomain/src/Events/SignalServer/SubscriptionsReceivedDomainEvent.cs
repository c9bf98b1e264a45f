/*
 * The strategies the user is subscribed to, as sent by the signal server.
 */
namespace CopyTrader.Domain.Events.SignalServer;

public sealed record SubscriptionsReceivedDomainEvent : DomainEvent
{
    public required IEnumerable<Strategy> Strategies { get; init; }
}
