/*
 * Event record with no data; its type alone signals the signal-server state.
 */
namespace CopyTrader.Domain.Events.SignalServer;

public sealed record SignalServerReconnectingDomainEvent : DomainEvent
{
}
