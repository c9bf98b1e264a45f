/*
 * Line-handling options for a watcher. Each option is its own bit, so options combine with | and
 * HasFlag sees only the ones set.
 */
namespace CopyTrader.Infrastructure.Storage.Strategies.Enums;

[Flags]
public enum FileWatcherBehavior
{
    None = 0,
    IgnoreFirstLine = 1,
    RememberLastLine = 2,
    ReverseLine = 4,
}
