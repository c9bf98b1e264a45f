/*
 * Negates a bool for bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CopyTrader.Desktop.Converters;

internal sealed class InverseBooleanConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Any non-bool, including null, yields false. True gives false, false gives true, and null
        // gives false.
        return value is bool val
            ? !val
            : false;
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
