/*
 * Converts a bound absolute path or URI string into a frozen bitmap that is fully read when it
 * loads, bypassing WPF's image cache so a replaced file on disk shows its current content. A null,
 * empty or unloadable value becomes DependencyProperty.UnsetValue, so the binding uses its
 * fallback value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Helium.App.Converters;

public class UriToCachedImageConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {


        if (value == null)
            return DependencyProperty.UnsetValue;

        if (string.IsNullOrEmpty(value?.ToString()))
            return DependencyProperty.UnsetValue;

        var image = LoadFile((string)value);

        return image ?? DependencyProperty.UnsetValue;
    }

    private static BitmapImage? LoadFile(string filename)
    {
        try
        {
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // A relative string makes the Uri constructor throw, which the catch turns into null.
            bitmapImage.UriSource = new Uri(filename, UriKind.Absolute);
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            // OnLoad reads the whole file at EndInit and releases it, and Freeze lets the image be
            // used from any thread.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }
        catch
        {
            return null;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException("Two way conversion is not supported.");
    }
}
