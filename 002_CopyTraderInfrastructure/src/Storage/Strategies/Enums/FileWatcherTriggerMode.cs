/*
 * Chooses whether a watcher runs on a schedule (Time) or on events.
 */
namespace CopyTrader.Infrastructure.Storage.Strategies.Enums;

public enum FileWatcherTriggerMode
{
    Time, // Scheduled mode
    Event,
}
