/*
 * Marks a record parsed from one line of a watched strategy file.
 */
namespace CopyTrader.Domain.Abstractions.Storage.Strategies;

public interface IRawData
{
}
