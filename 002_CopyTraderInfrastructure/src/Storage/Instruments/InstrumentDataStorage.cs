/*
 * Loads the instrument list from a CSV file and builds one Instrument per row. The Chinese column
 * headers are matched through InstrumentClassMap. The work runs synchronously, and the finished
 * list is only wrapped in a completed task.
 */
using System.Globalization;
using System.Text;

using CopyTrader.Domain;

using CsvHelper;

namespace CopyTrader.Infrastructure.Storage.Instruments;

public sealed class InstrumentDataStorage
{
    /// <summary>
    /// The file ships beside the executable, so it is looked up there whatever the working
    /// directory.
    /// </summary>
    private const string CsvFile = @"instrument-mapping.csv";

    public async Task<IEnumerable<Instrument>> GetInstrumentsAsync()
    {
        var instruments = new List<Instrument>();

        using StreamReader reader = new(Path.Combine(AppContext.BaseDirectory, CsvFile), Encoding.UTF8);
        using CsvReader csv = new(reader, CultureInfo.InvariantCulture);

        csv.Context.RegisterClassMap<InstrumentClassMap>();
        // GetRecords is lazy and reads from the open reader, so the records must be consumed by
        // the loop before the using declarations dispose the reader.
        var records = csv.GetRecords<InstrumentCsvRawData>();

        foreach (var record in records)
        {
            // A row whose description contains 選 is typed as an option. Every other row, including
            // one with an empty description, is typed as a future.
            instruments.Add(new Instrument(
                record.Symbol,
                record.Description,
                record.Exchange,
                record.Description.Contains('選') ? InstrumentType.Option : InstrumentType.Future));
        }

        return await Task.FromResult(instruments);
    }
}
