/*
 * Contract for loading strategies from files in a directory and for watching a directory, which
 * passes new raw signals and watcher errors to callbacks.
 */
using RichillCapital.SharedKernel.Monads;

using CopyTrader.Domain;

namespace CopyTrader.Modules;

public interface IStrategyFileStorage
{
    Task<Result<IEnumerable<Strategy>>> ReadStrategiesAsync(
        string directory,
        string fileExtension);

    Result StartMonitoring(
        string targetDirectory,
        EventHandler<RawDataEvent<MultiChartsSignalRawData>> onNewSignal,
        EventHandler<WatcherExceptionEvent> onException);

    Result StopMonitoring();
}
