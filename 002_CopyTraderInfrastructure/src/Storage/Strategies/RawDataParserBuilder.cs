/*
 * Builds a RawDataParser around one mapper and refuses to build without one, so parsers built here
 * always have a mapper.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;
using CopyTrader.Infrastructure.Storage.Strategies.Abstractions;

namespace CopyTrader.Infrastructure.Storage.Strategies;

public sealed class RawDataParserBuilder<TRawData> where TRawData : class, IRawData, new()
{
    private IRawDataMapper<TRawData> _mapper;

    public RawDataParserBuilder<TRawData> WithMapper(IRawDataMapper<TRawData> mapper)
    {
        _mapper = mapper;
        return this;
    }

    /// <summary>
    /// Each Build returns a new parser, but parsers from the same builder share the one mapper
    /// instance.
    /// </summary>
    public IRawDataParser<TRawData> Build()
    {
        if (_mapper is null)
        {
            throw new InvalidOperationException("Mapper cannot be null");
        }

        var parser = new RawDataParser<TRawData>();
        parser.AttachMapper(_mapper);

        return parser;
    }
}
