/*
 * Builds one TRawData record from a line already split into fields.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;

namespace CopyTrader.Infrastructure.Storage.Strategies.Abstractions;

public interface IRawDataMapper<TRawData>
    where TRawData : class, IRawData, new()
{
    TRawData MapData(string[] fields);
}
