/*
 * A date with an optional time of day, as tags store it: "yyyy", "yyyy-MM-dd" or
 * "yyyy-MM-ddTHH:mm:ss" (shorter ISO 8601 forms such as "yyyy-MM" and "yyyy-MM-ddTHH:mm" also
 * read). default(ImDate) is empty; parts not given are 0.
 */
namespace ZalreLia.Abstractions.Structs;

public struct ImDate
{
    public int Year { get; set; }
    public int Month { get; set; }
    public int Day { get; set; }
    public int Hours { get; set; }
    public int Minutes { get; set; }
    public int Seconds { get; set; }

    /// <summary>
    /// True when there is no year.
    /// </summary>
    public bool IsEmpty => Year <= 0;

    /// <summary>
    /// Replaces every part with those read from the text. Reading stops at the first part that is
    /// not a number, so "2004-xx" gives the year only and text without a year gives an empty date.
    /// </summary>
    public void Populate(string text)
    {
        this = default;
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        var parts = text.Trim().Split('-', 'T', ' ', ':');
        var values = new int[6];
        for (var i = 0; i < parts.Length && i < values.Length; i++)
        {
            if (!int.TryParse(parts[i], out values[i]))
            {
                break;
            }
        }

        Year = values[0];
        Month = values[1];
        Day = values[2];
        Hours = values[3];
        Minutes = values[4];
        Seconds = values[5];
    }

    /// <summary>
    /// Sets the date and clears the time of day.
    /// </summary>
    public void Assign(int year, int month, int day)
    {
        this = new ImDate { Year = year, Month = month, Day = day };
    }
}
