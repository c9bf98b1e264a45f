/*
 * Starts and stops one polling signal watcher on a folder, building it on first start with the
 * standard signal setup of .txt files, last-line memory and the signal mapper.
 */
using CopyTrader.Domain;
using CopyTrader.Modules;
using CopyTrader.Infrastructure.Storage.Strategies.Abstractions;
using CopyTrader.Infrastructure.Storage.Strategies.Enums;

namespace CopyTrader.Infrastructure.Storage.Strategies;

public sealed class FileMonitorService
{
    private IFileWatcher<MultiChartsSignalRawData>? _signalWatcher;

    public void StartMonitoring(
        string targetDirectory,
        EventHandler<RawDataEvent<MultiChartsSignalRawData>> onNewSignal,
        EventHandler<WatcherExceptionEvent> onException)
    {
        // The watcher is built only once; later starts reuse it and ignore the new folder and
        // handlers.
        if (_signalWatcher is null)
        {
            _signalWatcher = new FileWatcherBuilder<MultiChartsSignalRawData>()
                .WithName(nameof(FileMode.MultiCharts_Position))
                .WatchingTo(targetDirectory)
                .WithFilter("*.txt")
                .HasBehaviors(FileWatcherBehavior.RememberLastLine)
                .ParseAs(builder =>
                {
                    builder.WithMapper(new SignalRawDataMapper());
                })
                .BasedOn(FileWatcherTriggerMode.Time)
                .NotifyTo(onNewSignal)
                .NotifyExceptionTo(onException)
                .Build();
        }

        _signalWatcher.Start();
    }

    public void StopMonitoring()
    {
        // Nothing happens when no watcher is running, so a built but stopped watcher is kept for
        // the next start.
        if (_signalWatcher is null || !_signalWatcher.Started)
        {
            return;
        }

        _signalWatcher.Stop();
        _signalWatcher.Dispose();
        _signalWatcher = null;
    }
}
