/*
 * Record pairing a watcher's exception with the file path and line involved.
 */
namespace CopyTrader.Modules;

public sealed record WatcherExceptionEvent(
    Exception Exception,
    string Path,
    string Line);
