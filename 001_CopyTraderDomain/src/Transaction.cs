/*
 * Immutable trade row for a strategy's order; instances with identical fields compare as equal.
 */
namespace CopyTrader.Domain;

public sealed record Transaction(
    long Id,
    int StrategyId,
    long InternalOrderId,
    string Symbol,
    decimal Price,
    decimal Commission,
    decimal Tax,
    DateTimeOffset DateTime,
    int Qty,
    string Bs,
    string PositionType);
