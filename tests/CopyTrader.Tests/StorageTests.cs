/*
 * Covers the file-based storage pieces: reading strategy files from a folder, watching folders for
 * appended signal lines under different watcher behaviours, loading instruments, saving settings
 * and checking for updates. Services come from fresh dependency containers. Signal lines are
 * written into temporary folders, and watcher tests poll until the expected number of signals or
 * errors has been recorded.
 */
using System.Text;

using CopyTrader.Domain;
using CopyTrader.Domain.Abstractions.Storage.Settings;
using CopyTrader.Infrastructure.Storage.Instruments;
using CopyTrader.Infrastructure.Storage.Settings;
using CopyTrader.Infrastructure.Storage.Strategies;
using CopyTrader.Infrastructure.Storage.Strategies.Abstractions;
using CopyTrader.Infrastructure.Storage.Strategies.Enums;
using CopyTrader.Infrastructure.Updates;
using CopyTrader.Modules;

using Microsoft.Extensions.DependencyInjection;

namespace CopyTrader.Tests;

public class StorageTests
{
    /// <summary>
    /// Registers the code-page encodings .NET does not load by default, so
    /// Encoding.GetEncoding(950) below resolves.
    /// </summary>
    static StorageTests() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    /// <summary>
    /// Builds a 16-field line whose 12th field is read back as CurrentPosition. Appending ",extra"
    /// makes a 17th field, which the tests expect to be rejected.
    /// </summary>
    private static string Line(string name, int position) =>
        $"TXF1,{name},1,1241224,930,1,0,0,0,0,23000,{position},10,1241224,0,0";

    private static IStrategyFileStorage Storage() =>
        new ServiceCollection().AddStrategyFileStorage().BuildServiceProvider()
            .GetRequiredService<IStrategyFileStorage>();

    [Fact]
    public async Task Reading_a_folder_turns_each_txt_file_into_a_strategy()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(folder, "Alpha.txt"), Line("Alpha", 1), Encoding.GetEncoding(950));
        // Only *.txt files are read, so this file must yield no strategy.
        File.WriteAllText(Path.Combine(folder, "notes.log"), "not a strategy");

        var result = await Storage().ReadStrategiesAsync(folder, "*.txt");

        var strategy = Assert.Single(result.Value);
        Assert.Equal("Alpha", strategy.Name);
        Assert.Equal(1, Assert.Single(strategy.Positions).Quantity);
    }

    [Fact]
    public async Task Reading_a_missing_folder_or_a_bad_line_fails()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(folder, "Bad.txt"), Line("Bad", 1) + ",extra");

        // One bad line fails the whole read, as does a folder that does not exist.
        Assert.True((await Storage().ReadStrategiesAsync(folder, "*.txt")).IsFailure);
        Assert.True((await Storage().ReadStrategiesAsync(Path.Combine(folder, "missing"), "*.txt")).IsFailure);
    }

    [Fact]
    public async Task Monitor_raises_only_new_lines_and_reports_bad_ones()
    {
        // The watcher accepts only drive-rooted folders; on Linux this name is a relative folder.
        var folder = $@"C:\ct-{Guid.NewGuid():N}";
        Directory.CreateDirectory(folder);
        var file = Path.Combine(folder, "Alpha.txt");
        File.WriteAllText(file, Line("Alpha", 0) + "\n");
        var signals = new List<MultiChartsSignalRawData>();
        var errors = new List<WatcherExceptionEvent>();
        var storage = Storage();

        try
        {
            Assert.True(storage.StartMonitoring(folder, (_, e) => { lock (signals) signals.AddRange(e.RawData); },
                (_, e) => { lock (errors) errors.Add(e); }).IsSuccess);
            // Lines already in the file are delivered when monitoring starts.
            await WaitFor(() => signals.Count == 1);

            File.AppendAllText(file, Line("Alpha", 2) + "\n");
            await WaitFor(() => signals.Count == 2);
            File.AppendAllText(file, Line("Alpha", 2) + ",extra\n");
            await WaitFor(() => errors.Count == 1);

            // Each append adds exactly one signal, so earlier lines are not raised again. The bad
            // line comes back as an error carrying its text without the newline.
            Assert.Equal(["0", "2"], signals.Select(s => s.CurrentPosition));
            Assert.Equal(Line("Alpha", 2) + ",extra", errors[0].Line);

            // A file held exclusively by its writer is reported, and polling goes on after it.
            using (new FileStream(file, System.IO.FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // FileShare.None blocks the watcher's reads, which should surface as an
                // IOException error. Once the stream closes, the next appended line still arrives.
                await WaitFor(() => errors.Any(e => e.Exception is IOException));
            }
            File.AppendAllText(file, Line("Alpha", 3) + "\n");
            await WaitFor(() => signals.Count == 3);
            Assert.True(storage.StopMonitoring().IsSuccess);
        }
        finally
        {
            // Stops again in case the try block failed early; the result is ignored because
            // monitoring may already be stopped.
            storage.StopMonitoring();
            Directory.Delete(folder, true);
        }

        Assert.True(storage.StartMonitoring("relative", (_, _) => { }, (_, _) => { }).IsFailure);
    }

    [Fact]
    public async Task Each_behaviour_applies_alone_and_a_header_only_file_waits_for_its_lines()
    {
        var folder = $@"C:\ct-{Guid.NewGuid():N}";
        var reversed = new List<MultiChartsSignalRawData>();
        var skipped = new List<MultiChartsSignalRawData>();
        // Two sibling folders, one per behaviour, so each watcher sees only its own file.
        File.WriteAllLines(Path.Combine(Directory.CreateDirectory(folder + "r").FullName, "Alpha.txt"), [Line("Alpha", 0), Line("Alpha", 2)]);
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(folder + "h").FullName, "Alpha.txt"), "Symbol,Name\n");
        using var reverse = Watch(folder + "r", FileWatcherBehavior.ReverseLine, reversed);
        using var header = Watch(folder + "h", FileWatcherBehavior.IgnoreFirstLine | FileWatcherBehavior.RememberLastLine, skipped);

        await WaitFor(() => reversed.Count >= 2);
        // ReverseLine delivers the file's lines last first: position 2 before 0.
        Assert.Equal(["2", "0"], reversed.Take(2).Select(s => s.CurrentPosition));
        File.AppendAllText(Path.Combine(folder + "h", "Alpha.txt"), Line("Alpha", 1) + "\n");
        // The header alone raises nothing. After the append exactly one signal arrives, so the
        // header is never parsed into a signal.
        await WaitFor(() => skipped.Count == 1);
        Assert.Equal("1", skipped[0].CurrentPosition);
    }

    private static IFileWatcher<MultiChartsSignalRawData> Watch(string folder, FileWatcherBehavior behaviors, List<MultiChartsSignalRawData> signals)
    {
        // Builds and starts a time-triggered watcher for *.txt files that appends each batch under
        // a lock; the caller disposes it.
        var watcher = new FileWatcherBuilder<MultiChartsSignalRawData>().WatchingTo(folder).WithFilter("*.txt")
            .HasBehaviors(behaviors).ParseAs(builder => builder.WithMapper(new SignalRawDataMapper()))
            .BasedOn(FileWatcherTriggerMode.Time).NotifyTo((_, e) => { lock (signals) signals.AddRange(e.RawData); }).Build();
        watcher.Start();
        return watcher;
    }

    private static async Task WaitFor(Func<bool> condition)
    {
        // Checks up to 100 times, 50 ms apart, then asserts once more so a timeout fails as an
        // assertion.
        for (var i = 0; i < 100 && !condition(); i++)
        {
            await Task.Delay(50);
        }

        Assert.True(condition());
    }

    [Fact]
    public async Task Instruments_load_from_the_csv_beside_the_program()
    {
        var instruments = await new InstrumentDataStorage().GetInstrumentsAsync();

        Assert.Contains(instruments, i => i.Symbol == "TXF" && i.Type == InstrumentType.Future);
        Assert.Contains(instruments, i => i.Type == InstrumentType.Option);
    }

    [Fact]
    public void Saved_settings_load_back()
    {
        // This changes HOME for the whole process, so anything the storage keeps under it lands in
        // an empty folder.
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
        var storage = new ServiceCollection().AddUserSettingsStorage().BuildServiceProvider()
            .GetRequiredService<IUserSettingsStorageManager>();
        var settings = new UserSettings { UserId = "u1", ApiHost = "127.0.0.1", SignalServerBaseAddress = "http://127.0.0.1:5000" };

        Assert.True(storage.Write(settings).IsSuccess);
        Assert.Equal(settings, storage.Read().Value);
    }

    [Fact]
    public async Task Update_check_with_an_unreachable_feed_fails_cleanly()
    {
        var updates = new ServiceCollection().AddUpdates().BuildServiceProvider().GetRequiredService<IUpdateService>();

        // With no reachable feed, both calls are expected to return failures.
        Assert.True((await updates.CheckNewReleaseAsync()).IsFailure);
        Assert.True((await updates.DownloadReleaseAsync()).IsFailure);
    }
}
