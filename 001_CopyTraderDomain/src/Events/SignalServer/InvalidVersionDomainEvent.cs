/*
 * Carries only the text of a version rejection from the signal server.
 */
namespace CopyTrader.Domain.Events.SignalServer;

public sealed record InvalidVersionDomainEvent : DomainEvent
{
    public required string Message { get; init; }
}
