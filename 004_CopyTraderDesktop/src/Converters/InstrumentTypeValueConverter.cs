/*
 * Turns an InstrumentType into a display label for a binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using CopyTrader.Domain;

namespace CopyTrader.Desktop.Converters;

internal sealed class InstrumentTypeValueConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Matches the instance's Name against member names. Stock, Future and Option get fixed
        // labels, and any other instance falls back to ToString. A null or non-InstrumentType
        // value throws ArgumentException.
        return value switch
        {
            InstrumentType type => type.Name switch
            {
                nameof(InstrumentType.Stock) => "股票",
                nameof(InstrumentType.Future) => "期貨",
                nameof(InstrumentType.Option) => "選擇權",
                _ => type.ToString()
            },
            _ => throw new ArgumentException(null, nameof(value))
        };
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
