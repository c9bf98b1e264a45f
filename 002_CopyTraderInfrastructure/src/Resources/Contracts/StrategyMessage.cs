/*
 * Describes one trading strategy as a positional record whose constructor parameters become
 * init-only properties; record equality compares the array and list by reference, not contents.
 */
namespace CopyTrader.Infrastructure.Resources.Contracts;

public sealed record StrategyMessage(
    int Id,
    string Name,
    string DisplayName,
    string UserAccount,
    string SymbolRoot,
    string[] TradingSymbolRoots,
    string Description,
    DateTime LaunchedDatetime,
    int BarInterval,
    string BarType,
    decimal InitialCapital,
    string Currency,
    int MaxPosition,
    DateTime UpdatedDatetime,
    List<string> Tags);
