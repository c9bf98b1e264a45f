/*
 * Maps the app's futures symbols to the broker's and back. The app names a product by its root as
 * in the instrument list (TXF), or as a continuous contract (TXF1, TXF*); the broker trades the
 * front month, named root + month letter (A = January … L = December) + last digit of the year,
 * e.g. TXFL6. The front month rolls to the next month after its third Wednesday, the settlement day.
 */
namespace CopyTrader.Infrastructure.Brokerages;

public sealed class SinoPacSymbolMapper
{
    private const string MonthCodes = "ABCDEFGHIJKL";

    public string ToBrokerageSymbol(string symbol, DateTime today)
    {
        var root = symbol.Trim().ToUpperInvariant().TrimEnd('1', '*');

        if (root.Length > 3 && MonthCodes.Contains(root[^2]) && char.IsDigit(root[^1]))
        {
            return root;
        }

        var month = new DateTime(today.Year, today.Month, 1);
        if (today.Date > ThirdWednesday(month))
        {
            month = month.AddMonths(1);
        }

        return $"{root}{MonthCodes[month.Month - 1]}{month.Year % 10}";
    }

    public string FromBrokerageSymbol(string brokerageSymbol) =>
        brokerageSymbol.Length > 3 && MonthCodes.Contains(brokerageSymbol[^2]) && char.IsDigit(brokerageSymbol[^1])
            ? brokerageSymbol[..^2]
            : brokerageSymbol;

    private static DateTime ThirdWednesday(DateTime firstOfMonth) =>
        firstOfMonth.AddDays(((int)DayOfWeek.Wednesday - (int)firstOfMonth.DayOfWeek + 7) % 7 + 14);
}
