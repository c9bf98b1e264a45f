/*
 * Binds the three raw fields to CSV header names, so columns are matched by header text rather
 * than by position.
 */
using CsvHelper.Configuration;

namespace CopyTrader.Infrastructure.Storage.Instruments;

public sealed class InstrumentClassMap : ClassMap<InstrumentCsvRawData>
{
    public InstrumentClassMap()
    {
        Map(m => m.Exchange).Name("交易所代碼");
        Map(m => m.Symbol).Name("品種代碼");
        Map(m => m.Description).Name("品種名稱");
    }
}
