/*
 * Holds one trading signal's fields exactly as received, all as text, with date, time, price and
 * count values left unparsed. Every property defaults to an empty string, so an unset field reads
 * as empty rather than null, and init-only setters fix the values once the record is built.
 */
using CopyTrader.Domain.Abstractions.Storage.Strategies;

namespace CopyTrader.Domain;
public sealed record MultiChartsSignalRawData : IRawData
{
    public string Symbol { get; init; } = string.Empty;
    public string StrategyName { get; init; } = string.Empty;
    public string MaxContracts { get; init; } = string.Empty;
    public string SignalDate { get; init; } = string.Empty;
    public string SignalTime { get; init; } = string.Empty;
    public string ActMode { get; init; } = string.Empty;
    public string Eva1 { get; init; } = string.Empty;
    public string Eva2 { get; init; } = string.Empty;
    public string Eva3 { get; init; } = string.Empty;
    public string Eva4 { get; init; } = string.Empty;
    public string EntryPrice { get; init; } = string.Empty;
    public string CurrentPosition { get; init; } = string.Empty;
    public string CurrentPnl { get; init; } = string.Empty;
    public string EntryDate { get; init; } = string.Empty;
    public string CheckDD { get; init; } = string.Empty;
    public string LD { get; init; } = string.Empty;
}
