/*
 * Describes a tradable instrument by symbol, description, exchange and type, all set once in the
 * constructor and changeable only inside the class.
 */
namespace CopyTrader.Domain;

public sealed class Instrument
{
    public string Symbol { get; private set; }
    public string Description { get; private set; }
    public string Exchange { get; private set; }
    public InstrumentType Type { get; private set; }

    public Instrument(
        string symbol,
        string description,
        string exchange,
        InstrumentType type)
    {
        Symbol = symbol;
        Description = description;
        Exchange = exchange;
        Type = type;
    }
}
