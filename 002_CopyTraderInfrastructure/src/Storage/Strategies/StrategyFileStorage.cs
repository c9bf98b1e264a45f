/*
 * Keeps strategies as signal files: one path reads a folder once and turns the first line of each
 * matching file into a Strategy, and the other starts or stops one polling watcher that reports
 * later changes. Both paths use the signal mapper and return caught exceptions as failed Results.
 * The watcher field is the only state and lives as long as the service.
 */
using CopyTrader.Domain;
using CopyTrader.Modules;
using CopyTrader.Infrastructure.Storage.Strategies.Abstractions;
using CopyTrader.Infrastructure.Storage.Strategies.Enums;

using RichillCapital.SharedKernel;
using RichillCapital.SharedKernel.Monads;

namespace CopyTrader.Infrastructure.Storage.Strategies;

internal class StrategyFileStorage : IStrategyFileStorage
{
    private IFileWatcher<MultiChartsSignalRawData>? _signalWatcher;

    public Task<Result<IEnumerable<Strategy>>> ReadStrategiesAsync(
        string directory,
        string fileExtension)
    {
        try
        {
            var rawDataList = new List<MultiChartsSignalRawData>();
            // A parser made per call keeps this read apart from the watcher and its last-line
            // cache.
            IRawDataParser<MultiChartsSignalRawData> parser =
                new RawDataParserBuilder<MultiChartsSignalRawData>()
                .WithMapper(new SignalRawDataMapper())
                .Build();

            // The second argument is an EnumerateFiles search pattern, so callers pass a wildcard
            // form such as *.txt; a bare txt matches only a file named exactly that.
            foreach (var file in Directory.EnumerateFiles(directory, fileExtension))
            {
                var lines = FileHelper.ReadLines(file);
                if (lines.Any())
                {
                    // it only read "first" line per file
                    var rawData = parser.Parse(lines[0]);
                    rawDataList.Add(rawData);
                }
            }

            // A failure in any file sends control to the catch, so the whole read fails and
            // returns no strategies.
            return Task.FromResult(Result<IEnumerable<Strategy>>.With(
                rawDataList.Select(Strategy.FromRawData).ToList()));
        }
        catch (Exception ex)
        {
            return Task.FromResult(Result<IEnumerable<Strategy>>.Failure(
                Error.Unexpected(message: ex.Message)));
        }
    }

    // specialized for read strategy from file system
    public Result StartMonitoring(
        string targetDirectory,
        EventHandler<RawDataEvent<MultiChartsSignalRawData>> onNewSignal,
        EventHandler<WatcherExceptionEvent> onException)
    {
        try
        {
            // As in the monitor service, the watcher is built once and later starts reuse the
            // first folder and handlers.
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
            return Result.Success;
        }
        catch (Exception ex)
        {
            return Result.Failure(Error.Unexpected(message: ex.Message));
        }
    }

    public Result StopMonitoring()
    {
        try
        {
            // Stopping before disposing ends polling, and clearing the field lets the next
            // StartMonitoring build a new watcher with new arguments.
            _signalWatcher?.Stop();
            _signalWatcher?.Dispose();
            _signalWatcher = null;
            return Result.Success;
        }
        catch (Exception ex)
        {
            return Result.Failure(Error.Unexpected(message: ex.Message));
        }
    }
}
