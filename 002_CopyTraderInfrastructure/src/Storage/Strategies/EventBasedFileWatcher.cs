/*
 * Drives parsing from operating-system change notifications: a FileSystemWatcher holds the path,
 * filters and on/off state, and each change event is handed to the shared parse routine in the
 * base class. Start and Stop only toggle event raising, so the same instance can be stopped and
 * started again.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;
using CopyTrader.Infrastructure.Storage.Strategies.Abstractions;

using System.IO;

namespace CopyTrader.Infrastructure.Storage.Strategies;

public sealed class EventBasedFileWatcher<TRawData> :
    FileWatcherBase<TRawData> where TRawData : class, IRawData, new()
{
    private readonly FileSystemWatcher _fileSystemWatcher;

    public EventBasedFileWatcher(string name)
        : base(name)
    {
        _fileSystemWatcher = new FileSystemWatcher();
        _fileSystemWatcher.Changed += OnFileChanged;
        _fileSystemWatcher.EnableRaisingEvents = false;
    }

    public override ICollection<string> Filters => _fileSystemWatcher.Filters;

    public override string TargetDirectory
    {
        get => _fileSystemWatcher.Path;
        set => _fileSystemWatcher.Path = value;
    }

    public override bool Started
    {
        get => _fileSystemWatcher.EnableRaisingEvents;
        protected set => _fileSystemWatcher.EnableRaisingEvents = value;
    }

    public override void Start() =>
        _fileSystemWatcher.EnableRaisingEvents = true;

    public override void Stop() =>
        _fileSystemWatcher.EnableRaisingEvents = false;

    private void OnFileChanged(object sender, FileSystemEventArgs e)
    {
        // Only plain content changes are parsed; any other change type is dropped here.
        if (e.ChangeType != WatcherChangeTypes.Changed)
        {
            return;
        }

        TryParseFile(e.FullPath);
    }

    public override void Dispose()
    {
        Stop();
        _fileSystemWatcher.Changed -= OnFileChanged;
        _fileSystemWatcher.Dispose();
        // With the parser cleared, a parse that still runs after disposal reports a missing-parser
        // exception instead of parsing.
        _parser = null;
    }
}
