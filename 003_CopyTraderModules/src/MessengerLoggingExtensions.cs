/*
 * Extension methods that publish log lines as SystemLogDomainEvent messages on an IMessenger; the
 * three level shortcuts delegate to SendLog.
 */
using Microsoft.Extensions.Logging;

using CommunityToolkit.Mvvm.Messaging;

using CopyTrader.Domain.Events;

namespace CopyTrader.Modules;

public static class MessengerLoggingExtensions
{
    public static IMessenger SendInformation(
        this IMessenger messenger,
        string message) =>
        messenger.SendLog(LogLevel.Information, message);

    public static IMessenger SendWarning(
        this IMessenger messenger,
        string message) =>
        messenger.SendLog(LogLevel.Warning, message);

    public static IMessenger SendError(
        this IMessenger messenger,
        string message) =>
        messenger.SendLog(LogLevel.Error, message);

    /// <summary>
    /// Sends one event carrying the level and text, then returns the same messenger so calls chain:
    /// SendInformation("a").SendError("b") sends two events in that order.
    /// </summary>
    public static IMessenger SendLog(
        this IMessenger messenger,
        LogLevel level,
        string message)
    {
        messenger.Send(new SystemLogDomainEvent
        {
            Level = level,
            Message = message,
        });

        return messenger;
    }
}
