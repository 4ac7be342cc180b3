/*
 * A track or disc number with its optional total, as tags store it: "n" or "n/m". -1 means the
 * part is absent.
 */
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.Abstractions.Structs;

public struct ImTrackNumber
{
    public int Current { get; set; }
    public int Total { get; set; }

    /// <summary>
    /// Reads "n" or "n/m". Empty text makes both parts -1, a missing total makes Total -1, and a
    /// part that is not a number reads 0.
    /// </summary>
    public void Populate(string text)
    {
        Current = -1;
        Total = -1;
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        var parts = text.Split('/');
        Current = ParsePart(parts[0]);
        if (parts.Length > 1)
        {
            Total = ParsePart(parts[1]);
        }
    }

    private static int ParsePart(string part) => int.TryParse(part.Trim(), out var value) ? value : 0;

    /// <summary>
    /// "n", or "n/m" when the total is above 0; empty when Current is not above 0. With
    /// PadTrackNumbersWithZeros both numbers get at least two digits and the number as many
    /// digits as the total. Settings may be null (no padding).
    /// </summary>
    public string ContentAsString(IIMTagSettings settings)
    {
        if (Current <= 0)
        {
            return string.Empty;
        }

        var digits = 1;
        if (settings is { PadTrackNumbersWithZeros: true })
        {
            digits = Math.Max(2, Total.ToString().Length);
        }

        var text = Current.ToString("D" + digits);
        return Total > 0 ? $"{text}/{Total.ToString("D" + digits)}" : text;
    }
}
