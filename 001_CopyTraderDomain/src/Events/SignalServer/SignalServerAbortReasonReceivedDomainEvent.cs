/*
 * Carries the reason the signal server gave for ending the connection.
 */
namespace CopyTrader.Domain.Events.SignalServer;

public sealed record SignalServerAbortReasonReceivedDomainEvent : DomainEvent
{
    public required string Reason { get; init; }
}
