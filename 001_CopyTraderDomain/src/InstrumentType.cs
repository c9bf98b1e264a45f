/*
 * Names the instrument kinds as Enumeration instances; the private constructor fixes the set at
 * three.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain;

public sealed class InstrumentType : Enumeration<InstrumentType>
{
    private InstrumentType(string name, int value)
        : base(name, value)
    {
    }

    /// <summary>
    /// Numbering starts at 1, so no member has 0.
    /// </summary>
    public static readonly InstrumentType Stock = new(nameof(Stock), 1);
    public static readonly InstrumentType Future = new(nameof(Future), 2);
    public static readonly InstrumentType Option = new(nameof(Option), 3);
}
