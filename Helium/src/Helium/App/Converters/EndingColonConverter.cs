/*
 * Formats a bound string as a label by appending a colon, e.g. "Name" becomes "Name:"; back
 * conversion is not supported and throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Helium.App.Converters;

public class EndingColonConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (string)value + ":";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
