/*
 * Ignores the bound value and returns the application resource keyed NavLineBrush as a
 * SolidColorBrush, or null if that resource has another type; FindResource throws when the key is
 * missing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Helium.App.Converters;

public class NavLinkBrushConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Application.Current.FindResource("NavLineBrush") as SolidColorBrush;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
