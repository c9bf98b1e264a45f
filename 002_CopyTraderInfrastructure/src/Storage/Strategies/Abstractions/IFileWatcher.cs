/*
 * Declares a disposable watcher over TargetDirectory, narrowed by Filters and Behaviors. Once
 * started, it raises NewRawData carrying TRawData records and reports failures through Exception.
 * AttachParser supplies the parser that turns lines into records.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;
using CopyTrader.Infrastructure.Storage.Strategies.Enums;
using CopyTrader.Modules;

namespace CopyTrader.Infrastructure.Storage.Strategies.Abstractions;

public interface IFileWatcher<TRawData> : IDisposable
    where TRawData : class, IRawData, new()
{
    bool Started { get; }
    string Name { get; }
    string TargetDirectory { get; }
    FileWatcherBehavior Behaviors { get; }
    ICollection<string> Filters { get; }

    event EventHandler<RawDataEvent<TRawData>> NewRawData;
    event EventHandler<WatcherExceptionEvent> Exception;

    void Start();
    void Stop();

    void AttachParser(IRawDataParser<TRawData> parser);
}
