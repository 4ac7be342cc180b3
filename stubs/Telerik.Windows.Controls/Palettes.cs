/*
 * Stand-ins for Telerik's theme palettes: plain colour and font holders. LoadPreset sets the light
 * or dark colours.
 */
using System.Windows.Media;

namespace Telerik.Windows.Controls;

public class Windows11Palette
{
    public enum ColorVariation
    {
        Light,
        Dark
    }

    public static Windows11Palette Palette { get; } = new Windows11Palette();

    /// <summary>
    /// Only the primary foreground and background colours change here, while Telerik's LoadPreset
    /// loads the whole light or dark colour set.
    /// </summary>
    public static void LoadPreset(ColorVariation variation)
    {
        Palette.PrimaryForegroundColor = variation == ColorVariation.Light ? Colors.Black : Colors.White;
        Palette.PrimaryBackgroundColor = variation == ColorVariation.Light ? Colors.White : Color.FromRgb(32, 32, 32);
    }

    public double FontSize { get; set; } = 14;

    public bool UseSystemAccentColor { get; set; }

    public FontFamily FontFamily { get; set; } = new FontFamily("Segoe UI");

    public Color AccentColor { get; set; } = Color.FromRgb(0, 95, 184);

    public Color PrimaryForegroundColor { get; set; } = Colors.Black;

    public Color PrimaryBackgroundColor { get; set; } = Colors.White;
}

public class VisualStudio2013Palette
{
    public static VisualStudio2013Palette Palette { get; } = new VisualStudio2013Palette();

    public Color MainColor { get; set; } = Color.FromRgb(239, 239, 242);

    public Color MarkerColor { get; set; } = Color.FromRgb(30, 30, 30);

    public Color SelectedColor { get; set; } = Color.FromRgb(0, 122, 204);
}
