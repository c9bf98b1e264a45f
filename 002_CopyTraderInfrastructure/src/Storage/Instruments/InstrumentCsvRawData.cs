/*
 * Holds one CSV row as read. Each field defaults to an empty string until CsvHelper assigns the
 * mapped column.
 */
namespace CopyTrader.Infrastructure.Storage.Instruments;

public sealed record InstrumentCsvRawData
{
    public string Symbol { get; init; } = string.Empty;
    public string Exchange { get; init; } = string.Empty;
    public string Description { get; init; } = string.Empty;
}
