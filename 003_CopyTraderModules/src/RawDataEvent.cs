/*
 * Carries the path of a watched file together with the raw records read from it; the constructor's
 * values replace the property defaults.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;

namespace CopyTrader.Modules;

public sealed record RawDataEvent<TRawData>
    where TRawData : class, IRawData, new()
{
    public RawDataEvent(
        string path,
        IEnumerable<TRawData> rawData)
    {
        Path = path;
        RawData = rawData;
    }

    public string Path { get; init; } = string.Empty;
    public IEnumerable<TRawData> RawData { get; init; } = new List<TRawData>();
}
