/*
 * Defines trade directions None, Buy and Sell as fixed Enumeration instances numbered 0 to 2; the
 * private constructor keeps the set closed.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain;

public sealed class TradeType : Enumeration<TradeType>
{
    private TradeType(
        string name,
        int value)
        : base(name, value)
    {
    }

    public static readonly TradeType None = new(
        name: "None",
        value: 0);

    public static readonly TradeType Buy = new(
        name: "Buy",
        value: 1);

    public static readonly TradeType Sell = new(
        name: "Sell",
        value: 2);
}
