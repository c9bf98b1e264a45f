/*
 * Gathers a watcher's name, folder, filters, behaviour flags, parser setup, trigger mode and
 * handlers, then Build picks the watcher class by trigger mode and wires everything onto it. The
 * configuring calls can come in any order because nothing is applied until Build; the folder
 * format check is the only one done at once.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;
using CopyTrader.Infrastructure.Storage.Strategies.Abstractions;
using CopyTrader.Infrastructure.Storage.Strategies.Enums;
using CopyTrader.Modules;

namespace CopyTrader.Infrastructure.Storage.Strategies;

public sealed class FileWatcherBuilder<TRawData> where TRawData : class, IRawData, new()
{
    private readonly List<string> _filters = [];
    private string _name = string.Empty;
    private string _targetDirectory = string.Empty;
    private RawDataParserBuilder<TRawData> _parserBuilder;
    private FileWatcherBehavior _behaviors;
    private FileWatcherTriggerMode _mode;

    private event EventHandler<RawDataEvent<TRawData>> DataParsedHandler;
    private event EventHandler<WatcherExceptionEvent> ExceptionHandler;

    public FileWatcherBuilder<TRawData> BasedOn(FileWatcherTriggerMode mode)
    {
        _mode = mode;
        return this;
    }

    public FileWatcherBuilder<TRawData> WithName(string watcherName)
    {
        _name = watcherName;
        return this;
    }

    public FileWatcherBuilder<TRawData> WatchingTo(string targetDirectory)
    {
        // Checking the path shape here makes a bad folder throw while the builder is configured,
        // before Build touches the disk.
        if (!FileHelper.IsValidPathFormat(targetDirectory))
        {
            throw new InvalidOperationException("Invalid format path.");
        }

        _targetDirectory = targetDirectory;

        return this;
    }

    public FileWatcherBuilder<TRawData> WithFilter(string filter)
    {
        _filters.Add(filter);

        return this;
    }

    public FileWatcherBuilder<TRawData> ParseAs(Action<RawDataParserBuilder<TRawData>> configureParser)
    {
        // Each call starts a new parser builder, so only the last ParseAs configuration takes
        // effect.
        _parserBuilder = new RawDataParserBuilder<TRawData>();
        configureParser(_parserBuilder);

        return this;
    }

    public FileWatcherBuilder<TRawData> HasBehaviors(
        FileWatcherBehavior behaviors)
    {
        // Flags are OR-ed, so repeated calls add behaviours rather than replacing them.
        _behaviors |= behaviors;

        return this;
    }

    public FileWatcherBuilder<TRawData> NotifyTo(EventHandler<RawDataEvent<TRawData>> handler)
    {
        // Assignment keeps only the last data handler, whereas exception handlers below
        // accumulate.
        DataParsedHandler = handler;

        return this;
    }

    public FileWatcherBuilder<TRawData> NotifyExceptionTo(EventHandler<WatcherExceptionEvent> handler)
    {
        ExceptionHandler += handler;

        return this;
    }

    public IFileWatcher<TRawData> Build()
    {
        // The folder has to exist before TargetDirectory is set, since a FileSystemWatcher rejects
        // a path to a missing directory.
        FileHelper.CreateDirectoryIfNotExists(_targetDirectory);

        // Only Event selects change notifications; Time and any other value fall back to polling.
        FileWatcherBase<TRawData> watcher = _mode switch
        {
            FileWatcherTriggerMode.Event => new EventBasedFileWatcher<TRawData>(_name),
            _ => new TimerBasedFileWatcher<TRawData>(_name),
        };

        watcher.TargetDirectory = _targetDirectory;

        _filters.ForEach(filter =>
        {
            watcher.Filters.Add(filter);
        });
        watcher.Behaviors = _behaviors;

        if (_parserBuilder is null)
        {
            throw new InvalidOperationException("Missing parser builder for building FileWatcher");
        }

        var parser = _parserBuilder.Build();

        watcher.AttachParser(parser);

        watcher.NewRawData += DataParsedHandler;
        watcher.Exception += ExceptionHandler;

        return watcher;
    }
}
