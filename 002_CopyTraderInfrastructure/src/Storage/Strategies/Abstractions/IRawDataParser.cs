/*
 * Turns one text line into a TRawData record, using the mapper supplied through AttachMapper.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;

namespace CopyTrader.Infrastructure.Storage.Strategies.Abstractions;

public interface IRawDataParser<TRawData>
    where TRawData : class, IRawData, new()
{
    void AttachMapper(IRawDataMapper<TRawData> mapper);

    TRawData Parse(string line);
}
