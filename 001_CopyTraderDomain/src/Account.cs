/*
 * Holds one account's identity and balances; UpdateBalance finds the entry for a currency, or
 * creates it on first use, then overwrites its figures, so each currency keeps one entry while
 * entries are added only here.
 */
namespace CopyTrader.Domain;

public sealed class Account
{
    public string Brokerage { get; private set; }
    public string Id { get; private set; }
    public string Name { get; private set; }
    public List<Balance> Balances { get; private set; }

    public Account(string brokerage, string id, string name)
    {
        Brokerage = brokerage;
        Id = id;
        Name = name;
        Balances = [];
    }

    public void UpdateBalance(
        Currency currency,
        decimal amount,
        decimal unrealizedPnl,
        decimal equity
    )
    {
        var balance = Balances
            .FirstOrDefault(balance => balance.Currency == currency);

        if (balance is null)
        {
            // The values a new entry starts with are replaced at once by the Update call below.
            balance = Balance.Create(amount, currency);
            Balances.Add(balance);
        }

        balance.Update(amount, unrealizedPnl, equity);
    }
}
