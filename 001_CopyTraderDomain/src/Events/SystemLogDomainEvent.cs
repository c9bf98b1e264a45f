/*
 * Event carrying a log message and its severity to notification handlers.
 */
using Microsoft.Extensions.Logging;

namespace CopyTrader.Domain.Events;

public sealed record SystemLogDomainEvent : DomainEvent
{
    public required LogLevel Level { get; init; }
    public required string Message { get; init; }
}
