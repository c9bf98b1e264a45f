/*
 * Pins down domain rules without infrastructure: rate-limit counting, when a strategy may place
 * orders, one balance per currency, and building a strategy from raw signal text under a local
 * zone behind UTC.
 */
using CopyTrader.Domain;

namespace CopyTrader.Tests;

public class DomainRuleTests
{
    [Fact]
    public void RateLimit_is_exceeded_once_a_counter_reaches_its_limit_and_clamps_lots()
    {
        var limit = new RateLimit(2, 0, 5, 4);
        Assert.False(limit.IsExceeded());

        // This is expected to move Used to 1 and hold LotsUsed at 5 instead of adding past it.
        // Once a counter reaches its limit, IsExceeded turns true.
        limit.Increase(1, 3);

        Assert.Equal(1, limit.Used);
        Assert.Equal(5, limit.LotsUsed);
        Assert.True(limit.IsExceeded());
    }

    [Fact]
    public void Strategy_places_orders_only_when_started_and_not_expired()
    {
        var live = Strategy.Create(1, "TXF", "A", "A", DateTimeOffset.Now.AddDays(1));
        var expired = Strategy.Create(2, "TXF", "B", "B", DateTimeOffset.Now.AddDays(-1));

        // A newly created strategy has not been started, so even an unexpired one refuses orders.
        Assert.False(live.CanPlaceOrder());
        live.Start();
        expired.Start();

        Assert.True(live.CanPlaceOrder());
        Assert.False(expired.CanPlaceOrder());
    }

    [Fact]
    public void Account_keeps_one_balance_per_currency()
    {
        var account = new Account("SinoPac", "F1", "user");

        account.UpdateBalance(Currency.TWD, 100, 5, 105);
        // A second update in the same currency replaces the first instead of adding another
        // balance.
        account.UpdateBalance(Currency.TWD, 200, 0, 200);

        var balance = Assert.Single(account.Balances);
        Assert.Equal(200, balance.Amount);
        Assert.Equal(200, balance.Equity);
    }

    [Fact]
    public void Strategy_from_raw_data_reads_date_time_and_position()
    {
        // A local zone behind UTC must not stop a strategy from being built.
        var zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "America/New_York");
        // Clearing the cache makes TimeZoneInfo.Local read TZ again. The finally block restores
        // the old value and clears again so other tests see the usual zone.
        TimeZoneInfo.ClearCachedData();
        Strategy strategy;
        try
        {
            strategy = Strategy.FromRawData(new MultiChartsSignalRawData
            {
                Symbol = "TXF1", StrategyName = "Alpha", SignalDate = "1241224", SignalTime = "930",
                EntryPrice = "23000", CurrentPosition = "2", CurrentPnl = "10",
            });
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }

        // Date 1241224 and time 930 are expected to read as 24 December 2024, 09:30.
        Assert.Equal(new DateTime(2024, 12, 24, 9, 30, 0), strategy.SignalTime);
        Assert.Equal(2, Assert.Single(strategy.Positions).Quantity);

        // A leverage of 0 is expected to come out as 1, leaving the order quantity at 2.
        strategy.ModifyLeverage(0);
        Assert.Equal((1, 2), (strategy.Config.Leverage, strategy.OrderQuantity));
    }
}
