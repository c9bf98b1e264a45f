/*
 * Defines the order kinds, market and limit, as fixed Enumeration instances with distinct names
 * and values.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain;

public sealed class OrderType : Enumeration<OrderType>
{
    private OrderType(string name, int value)
        : base(name, value)
    {
    }

    public static readonly OrderType Market = new("Market", 1);
    public static readonly OrderType Limit = new("Limit", 2);
}
