/*
 * Splits one text line on commas and passes the fields to the attached mapper, throwing when no
 * mapper has been attached.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;
using CopyTrader.Infrastructure.Storage.Strategies.Abstractions;

namespace CopyTrader.Infrastructure.Storage.Strategies;

public class RawDataParser<TRawData> : IRawDataParser<TRawData>
    where TRawData : class, IRawData, new()
{
    public IRawDataMapper<TRawData> _rawDataMapper;

    public void AttachMapper(IRawDataMapper<TRawData> mapper)
    {
        _rawDataMapper = mapper;
    }

    public TRawData Parse(string line)
    {
        if (_rawDataMapper is null)
        {
            throw new InvalidOperationException("Missing required component IRawDataMapper for parsing file.");
        }

        // Quoting is not handled, so a comma inside a value splits it into two fields.
        var fields = line.Split(',');

        return _rawDataMapper.MapData(fields);
    }
}
