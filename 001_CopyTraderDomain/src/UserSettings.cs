/*
 * Per-user connection settings; every value must be given when created and stays fixed afterwards.
 */
namespace CopyTrader.Domain;

public sealed record UserSettings
{
    public required string UserId { get; init; }
    public required string ApiHost { get; init; }

    public required string SignalServerBaseAddress { get; init; }
}
