/*
 * Order checks on a Strategy: an order needs both a started config and Enabled set, and a trading
 * symbol counts only when non-empty.
 */
namespace CopyTrader.Domain;

public static class StrategyExtensions
{
    public static bool CanPlaceOrder(
        this Strategy strategy)
    {
        return strategy.Config.IsActive && strategy.Enabled;
    }

    public static bool HasSpecifiedTradingSymbol(
        this Strategy strategy)
    {
        return !string.IsNullOrEmpty(
            strategy.Config.TradingSymbol);
    }
}
