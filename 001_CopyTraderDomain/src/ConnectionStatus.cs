/*
 * Defines the fixed set of connection states as Enumeration instances, each pairing the name of
 * its own field with a number.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain;

public sealed class ConnectionStatus : Enumeration<ConnectionStatus>
{
    /// <summary>
    /// Being private, this constructor makes the fields below the whole set.
    /// </summary>
    private ConnectionStatus(string name, int value)
        : base(name, value)
    {
    }

    /// <summary>
    /// Numbers follow declaration order, not the order states occur in, with Disconnected at 0.
    /// </summary>
    public static readonly ConnectionStatus Disconnected = new(nameof(Disconnected), 0);
    public static readonly ConnectionStatus Connected = new(nameof(Connected), 1);
    public static readonly ConnectionStatus Reconnecting = new(nameof(Reconnecting), 2);
    public static readonly ConnectionStatus Disconnecting = new(nameof(Disconnecting), 3);
    public static readonly ConnectionStatus Connecting = new(nameof(Connecting), 4);
    public static readonly ConnectionStatus Reconnected = new(nameof(Reconnected), 5);
}
