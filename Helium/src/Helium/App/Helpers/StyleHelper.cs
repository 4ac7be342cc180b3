/*
 * Supplies theme-dependent colours, brushes and font sizes for bindings, choosing light or dark
 * values from HacGlobal.Instance.UseLightTheme each time a property is read. Palette-based members
 * read the Telerik Windows11 or VisualStudio2013 palette, so they follow the preset and accent
 * loaded at that time. Most brush properties build a new SolidColorBrush on every read, while the
 * window icon and nav link brushes are shared static instances.
 */
using System.Windows.Media;
using HeliumConverter64.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers;

public static class StyleHelper
{
    public static SolidColorBrush WindowIconColorBrush
    {
        get
        {
            if (!HacGlobal.Instance.UseLightTheme)
                return WindowIconColorBrushDark;

            return WindowIconColorBrushLight;
        }
    }

    /// <summary>
    /// Opaque mid grey (119,119,119) for the light theme; near-white (241,241,241) for the dark
    /// theme.
    /// </summary>
    private static readonly SolidColorBrush WindowIconColorBrushLight = new(Color.FromArgb(255, 119, 119, 119));
    private static readonly SolidColorBrush WindowIconColorBrushDark = new(Color.FromArgb(255, 241, 241, 241));

    public static double LargerFontSize => 14;
    public static double DefaultFontSize => 13;
    public static double SmallFontSize => 12;

    public static Color AccentColor
    {
        get
        {
            var accent = Windows11Palette.Palette.AccentColor;
            // Brightens each channel by half, capped at 255, e.g. R 100 becomes 150 and R 200 becomes
            // 255. Color is a struct, so the palette's own accent is left unchanged.
            accent.R = (byte)Math.Min(accent.R * 1.5, 255);
            accent.G = (byte)Math.Min(accent.G * 1.5, 255);
            accent.B = (byte)Math.Min(accent.B * 1.5, 255);
            return accent;
        }
    }

    public static SolidColorBrush TextColor => new(Windows11Palette.Palette.PrimaryForegroundColor);

    public static SolidColorBrush MarkerBrush => new(Windows11Palette.Palette.PrimaryForegroundColor);

    public static Color AlternativeColor => Windows11Palette.Palette.PrimaryBackgroundColor;

    public static SolidColorBrush AlternativeBrush => new(AlternativeColor);

    /// <summary>
    /// Scroller and header use the same pair: near-black (30,30,30) in the dark theme, white in the
    /// light theme.
    /// </summary>
    public static SolidColorBrush AdaptiveGridScroller
    {
        get
        {
            if (!HacGlobal.Instance.UseLightTheme)
                return new SolidColorBrush(Color.FromRgb(30, 30, 30));

            return new SolidColorBrush(Color.FromRgb(255, 255, 255));
        }
    }

    public static SolidColorBrush AdaptiveGridHeader
    {
        get
        {
            if (!HacGlobal.Instance.UseLightTheme)
                return new SolidColorBrush(Color.FromRgb(30, 30, 30));

            return new SolidColorBrush(Color.FromRgb(255, 255, 255));
        }
    }

    public static SolidColorBrush AdaptiveGridGroupHeader => new(VisualStudio2013Palette.Palette.MainColor);

    public static double AdaptiveLinkOpacity => 0.4;

    /// <summary>
    /// Both brushes take the VisualStudio2013 palette colours once, at type initialisation, so
    /// later palette changes do not reach them; the light theme uses the marker colour, the dark
    /// theme the selected colour.
    /// </summary>
    private static readonly SolidColorBrush NavLinkBrushLight = new(VisualStudio2013Palette.Palette.MarkerColor);
    private static readonly SolidColorBrush NavLinkBrushDark = new(VisualStudio2013Palette.Palette.SelectedColor);
    public static SolidColorBrush NavLinkBrush => HacGlobal.Instance.UseLightTheme ? NavLinkBrushLight : NavLinkBrushDark;
}
