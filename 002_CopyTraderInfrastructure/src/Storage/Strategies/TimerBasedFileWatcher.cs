/*
 * Rescans the folder on a background task, waiting 100 ms after each scan, and sends every
 * matching file to the shared parse routine. Changes are detected only through the base class's
 * last-line cache.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;
using CopyTrader.Infrastructure.Storage.Strategies.Abstractions;

using System.Collections.ObjectModel;
using System.IO;

namespace CopyTrader.Infrastructure.Storage.Strategies;

public sealed class TimerBasedFileWatcher<TRawData> :
    FileWatcherBase<TRawData> where TRawData : class, IRawData, new()
{
    private CancellationTokenSource? _cancellationTokenSource;

    public TimerBasedFileWatcher(string name)
        : base(name)
    {
    }

    public override string TargetDirectory { get; set; } = string.Empty;

    public override ICollection<string> Filters { get; } = new Collection<string>();

    public override bool Started { get; protected set; }

    public override void Dispose()
    {
        Stop();
        _cancellationTokenSource?.Dispose();
        _parser = null;
    }

    public override void Start()
    {
        _cancellationTokenSource = new CancellationTokenSource();
        _ = Task.Run(() => ScanFilesTask(_cancellationTokenSource.Token));
        // Started turns true once the loop is queued, before the first scan has run.
        Started = true;
    }

    public override void Stop()
    {
        _cancellationTokenSource?.Cancel();
        Started = false;
    }

    private async Task ScanFilesTask(CancellationToken cancellationToken)
    {
        do
        {
            // A missing folder is skipped without throwing, so polling continues if the folder is
            // deleted and later recreated.
            if (Directory.Exists(TargetDirectory))
            {
                // The filters are joined with | into one search pattern; with the single *.txt
                // filter from the builders, the pattern is just *.txt.
                var files = Directory.GetFiles(TargetDirectory, string.Join('|', Filters));

                foreach (var file in files)
                {
                    TryParseFile(file);
                }
            }

            // On cancellation the delay throws, which ends the loop and the background task.
            await Task.Delay(100, cancellationToken);
        } while (!cancellationToken.IsCancellationRequested);
    }
}
