/*
 * Kinds of strategy file a watcher reads; the name of a member names the watcher.
 */
namespace CopyTrader.Infrastructure.Storage.Strategies;

public enum FileMode
{
    MultiCharts_Position,
}
