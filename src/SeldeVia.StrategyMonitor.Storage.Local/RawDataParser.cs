/*
 * Turns a text line into a raw-data object by splitting it on commas and passing the fields to an
 * attached mapper. The builder refuses to produce a parser without a mapper.
 */
using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

namespace SeldeVia.StrategyMonitor.Storage.Local;

public class RawDataParser<TRawData> : IRawDataParser<TRawData>
    where TRawData : class, IRawData, new()
{
    public IRawDataMapper<TRawData>? _rawDataMapper;

    public void AttachMapper(IRawDataMapper<TRawData> mapper) => _rawDataMapper = mapper;

    public TRawData Parse(string line)
    {
        if (_rawDataMapper is null)
        {
            throw new ArgumentNullException(nameof(_rawDataMapper), "IRawDataMapper can not be null.");
        }

        // Plain split with no quote handling, so a comma inside a value shifts later columns.
        // "a,,b" gives three fields, the middle one empty.
        var fields = line.Split(',');

        return _rawDataMapper.MapData(fields);
    }
}

public sealed class RawDataParserBuilder<TRawData>
    where TRawData : class, IRawData, new()
{
    private IRawDataMapper<TRawData>? _mapper;

    public RawDataParserBuilder<TRawData> WithMapper(IRawDataMapper<TRawData> mapper)
    {
        _mapper = mapper;
        return this;
    }

    /// <summary>
    /// Throws InvalidOperationException if WithMapper was never called. Each Build returns a new
    /// parser that uses the same mapper instance.
    /// </summary>
    public IRawDataParser<TRawData> Build()
    {
        if (_mapper is null)
        {
            throw new InvalidOperationException("Mapper cannot be null");
        }

        RawDataParser<TRawData> rawDataParser = new();
        rawDataParser.AttachMapper(_mapper);

        return rawDataParser;
    }
}
