/*
 * Records one executed trade of a strategy with its price, commission, tax, quantity and time.
 */
namespace CopyTrader.Infrastructure.Resources.Contracts;

public sealed record TransactionMessage(
    long Id,
    int StrategyId,
    long InternalOrderId,
    string Symbol,
    decimal Price,
    decimal Commission,
    decimal Tax,
    DateTime Datetime,
    int Qty,
    string Bs,
    string PositionType);
