/*
 * Defines the two position sides, long and short, as fixed Enumeration instances; only this class
 * can create them.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain;

public sealed class PositionSide : Enumeration<PositionSide>
{
    private PositionSide(string name, int value)
        : base(name, value)
    {
    }

    public static readonly PositionSide Long = new("Long", 1);
    public static readonly PositionSide Short = new("Short", 2);
}
