/*
 * Stores one currency's amount, unrealized profit and loss, and equity; instances come only from
 * Create and change only through Update, which replaces all three together.
 */
namespace CopyTrader.Domain;

public sealed class Balance
{
    public decimal Amount { get; private set; }
    public decimal UnrealizedPnl { get; private set; }
    public decimal Equity { get; private set; }
    public Currency Currency { get; private set; }

    private Balance(decimal amount, Currency currency)
    {
        Amount = amount;
        Currency = currency;
        // All three start equal to the amount, so Create(1000, USD) reads 1000 for each until
        // Update runs.
        UnrealizedPnl = amount;
        Equity = amount;
    }

    public void Update(
        decimal amount,
        decimal unrealizedPnl,
        decimal equity
    )
    {
        Amount = amount;
        UnrealizedPnl = unrealizedPnl;
        Equity = equity;
    }

    public static Balance Create(decimal initialBalance, Currency currency)
    {
        return new Balance(initialBalance, currency);
    }
}
