/*
 * Base event for MediatR notifications; OccurredTime reads the clock again on every access.
 */
using MediatR;

using RichillCapital.SharedKernel;

namespace CopyTrader.Domain.Events;

public abstract record DomainEvent : IDomainEvent, INotification
{
    public DateTimeOffset OccurredTime => DateTimeOffset.UtcNow;
}
