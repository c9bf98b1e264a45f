/*
 * Holds the core shared by both watcher kinds: subclasses decide when a file is looked at, and
 * TryParseFile reads it, applies the behaviour flags, skips unchanged files, parses each line, and
 * raises one data event per file plus one exception event per bad line. A parser must be attached
 * before the first scan, and the last-line cache lasts as long as the watcher.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;
using CopyTrader.Infrastructure.Storage.Strategies.Enums;
using CopyTrader.Modules;

namespace CopyTrader.Infrastructure.Storage.Strategies.Abstractions;

public abstract class FileWatcherBase<TRawData> : IFileWatcher<TRawData>
    where TRawData : class, IRawData, new()
{
    /// <summary>
    /// Keyed by file name without extension, holding the last line seen for that file.
    /// </summary>
    protected readonly Dictionary<string, string> _cache = [];
    protected IRawDataParser<TRawData> _parser;

    protected FileWatcherBase(string name)
    {
        Name = name;
    }

    public event EventHandler<RawDataEvent<TRawData>> NewRawData;
    public event EventHandler<WatcherExceptionEvent> Exception;
    public abstract string TargetDirectory { get; set; }
    public string Name { get; private set; }
    public abstract ICollection<string> Filters { get; }
    public abstract bool Started { get; protected set; }
    public FileWatcherBehavior Behaviors { get; set; }

    public void AttachParser(IRawDataParser<TRawData> parser)
    {
        _parser = parser;
    }

    protected void RaiseRawDataEvent(object sender, string path, IEnumerable<TRawData> rawData)
    {
        NewRawData?.Invoke(sender, new RawDataEvent<TRawData>(path, rawData));
    }

    protected void RaiseExceptionEvent(object sender, Exception ex, string path, string line)
    {
        Exception?.Invoke(sender, new WatcherExceptionEvent(ex, path, line));
    }

    protected void TryParseFile(string path)
    {
        if (_parser is null)
        {
            RaiseExceptionEvent(this,
                new InvalidOperationException("Parser cannot be null."), path, string.Empty);
            return;
        }

        var strategyName = FileHelper.GetStrategyNameByFile(path);

        List<string> lines;
        try
        {
            lines = FileHelper.ReadLines(path);
        }
        catch (IOException ex)
        {
            // A file deleted or held exclusively by its writer is reported and read again on a
            // later change or scan.
            RaiseExceptionEvent(this, ex, path, string.Empty);
            return;
        }

        if (!lines.Any())
        {
            return;
        }

        // The flags apply in this order: with both set, lines H,A,B,C become C,B,A, so the cached
        // last line is A.
        if (Behaviors.HasFlag(FileWatcherBehavior.IgnoreFirstLine))
        {
            lines.RemoveAt(0);
        }

        if (Behaviors.HasFlag(FileWatcherBehavior.ReverseLine))
        {
            lines.Reverse();
        }

        if (Behaviors.HasFlag(FileWatcherBehavior.RememberLastLine))
        {
            // An edit that keeps the final line the same goes unreported, as does a file left with
            // no lines; otherwise only the lines after the last line seen are sent, so earlier
            // signals are not replayed.
            if (lines.Count == 0 || IsSameContent(strategyName, lines))
            {
                // no need to parse
                return;
            }

            if (_cache.TryGetValue(strategyName, out var seen) && lines.LastIndexOf(seen) is var index and >= 0)
            {
                lines.RemoveRange(0, index + 1);
            }

            // The cache is updated before parsing, so lines that fail to parse are not retried
            // until the final line changes.
            _cache[strategyName] = lines.Last();
        }

        var list = new List<TRawData>();
        foreach (var line in lines)
        {
            try
            {
                list.Add(_parser.Parse(line));
            }
            catch (Exception ex)
            {
                RaiseExceptionEvent(this, ex, path, line);
            }
        }

        // The data event fires even when every line failed, and then carries an empty list.
        RaiseRawDataEvent(this, path, list);
    }

    // only compare last line
    private bool IsSameContent(string strategyName, List<string> lines)
    {
        // A name not yet seen leaves lastLine null, which never equals a line read from the file,
        // so the first scan of each file always parses.
        _cache.TryGetValue(strategyName, out var lastLine);
        return lines.Last() == lastLine;
    }

    public abstract void Dispose();
    public abstract void Start();
    public abstract void Stop();
}
