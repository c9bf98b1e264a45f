/*
 * Defines three time-in-force values, ROD, IOC and FOK, as fixed shared-kernel Enumeration
 * instances numbered 1 to 3; the private constructor prevents any others.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain;

public sealed class TimeInForce
    : Enumeration<TimeInForce>
{
    private TimeInForce(
        string name,
        int value)
        : base(name, value)
    {
    }

    public static readonly TimeInForce ROD = new(
        name: "ROD",
        value: 1);

    public static readonly TimeInForce IOC = new(
        name: "IOC",
        value: 2);

    public static readonly TimeInForce FOK = new(
        name: "FOK",
        value: 3);
}
