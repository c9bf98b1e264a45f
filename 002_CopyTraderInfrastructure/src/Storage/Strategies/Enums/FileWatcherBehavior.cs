/*
 * Line-handling options for a watcher. The values are sequential integers, so each value names one
 * option.
 */
namespace CopyTrader.Infrastructure.Storage.Strategies.Enums;

public enum FileWatcherBehavior
{
    None = 0,
    IgnoreFirstLine = 1,
    RememberLastLine = 2,
    ReverseLine = 3,
}
