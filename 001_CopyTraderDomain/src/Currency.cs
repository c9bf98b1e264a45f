/*
 * Lists the currencies a balance can be held in as named Enumeration instances with fixed numbers;
 * the private constructor makes these fields the complete set.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain;

public sealed class Currency : Enumeration<Currency>
{
    private Currency(string name, int value)
        : base(name, value)
    {
    }

    /// <summary>
    /// Unknown takes 0, leaving the named currencies at 1 through 8.
    /// </summary>
    public static readonly Currency Unknown = new(nameof(Unknown), 0);
    public static readonly Currency TWD = new(nameof(TWD), 1);
    public static readonly Currency USD = new(nameof(USD), 2);
    public static readonly Currency EUR = new(nameof(EUR), 3);
    public static readonly Currency GBP = new(nameof(GBP), 4);
    public static readonly Currency SGD = new(nameof(SGD), 5);
    public static readonly Currency HKD = new(nameof(HKD), 6);
    public static readonly Currency JPY = new(nameof(JPY), 7);
    public static readonly Currency CNY = new(nameof(CNY), 8);
}
