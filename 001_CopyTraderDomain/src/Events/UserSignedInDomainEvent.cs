/*
 * Raised on sign-in, naming the user and their signal origin.
 */
namespace CopyTrader.Domain.Events;

public sealed record UserSignedInDomainEvent : DomainEvent
{
    public required string UserId { get; init; }
    public required SignalOriginTypes SignalOrigin { get; init; }
}
