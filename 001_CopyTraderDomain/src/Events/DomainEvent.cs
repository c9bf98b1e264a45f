/*
 * Base event for MediatR notifications; OccurredTime is the clock time when the event was created.
 */
using MediatR;

using RichillCapital.SharedKernel;

namespace CopyTrader.Domain.Events;

public abstract record DomainEvent : IDomainEvent, INotification
{
    public DateTimeOffset OccurredTime { get; } = DateTimeOffset.UtcNow;
}
