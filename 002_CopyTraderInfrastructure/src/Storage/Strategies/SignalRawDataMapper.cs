/*
 * Defines the signal line layout as sixteen columns, from Symbol at 0 through LD at 15, each
 * converted to the type of its property.
 */
using CopyTrader.Domain;

namespace CopyTrader.Infrastructure.Storage.Strategies;

public sealed class SignalRawDataMapper : RawDataMapper<MultiChartsSignalRawData>
{
    public SignalRawDataMapper()
    {
        // A line with more than sixteen fields fails in MapData, since no mapping exists past
        // column 15.
        Map(data => data.Symbol, 0);
        Map(data => data.StrategyName, 1);
        Map(data => data.MaxContracts, 2);
        Map(data => data.SignalDate, 3);
        Map(data => data.SignalTime, 4);
        Map(data => data.ActMode, 5);
        Map(data => data.Eva1, 6);
        Map(data => data.Eva2, 7);
        Map(data => data.Eva3, 8);
        Map(data => data.Eva4, 9);
        Map(data => data.EntryPrice, 10);
        Map(data => data.CurrentPosition, 11);
        Map(data => data.CurrentPnl, 12);
        Map(data => data.EntryDate, 13);
        Map(data => data.CheckDD, 14);
        Map(data => data.LD, 15);
    }
}
