/*
 * Turns a bound picture type value into its display name through TagHelpers, giving an empty
 * string for null; any non-null value must be an ImPictureTypes, or the cast throws.
 */
using System;
using System.Globalization;
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Types;
using System.Windows.Data;

namespace Helium.App.Converters;

public class PictureTypeConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value == null ? 
            string.Empty : 
            TagHelpers.PictureTypeDisplayName((ImPictureTypes)value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
