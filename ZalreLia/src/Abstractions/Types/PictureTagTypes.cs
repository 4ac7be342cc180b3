/*
 * The APEv2 item keys that hold a picture, one per picture type, in ImPictureTypes order.
 */
namespace ZalreLia.Abstractions.Types;

/// <summary>
/// The position of a key in the array equals the ImPictureTypes byte value. For example,
/// PictureTypes[(int)ImPictureTypes.FrontCover] is index 3, "Cover Art (Front)".
/// </summary>
public static class PictureTagTypes
{
    /// <summary>
    /// The array holds 21 keys for the values 0 to 20. Indexing with any other byte value throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static readonly string[] PictureTypes =
    [
        "Cover Art (Other)",
        "Cover Art (Png Icon)",
        "Cover Art (Icon)",
        "Cover Art (Front)",
        "Cover Art (Back)",
        "Cover Art (Leaflet)",
        "Cover Art (Media)",
        "Cover Art (Lead Artist)",
        "Cover Art (Artist)",
        "Cover Art (Conductor)",
        "Cover Art (Band)",
        "Cover Art (Composer)",
        "Cover Art (Lyricist)",
        "Cover Art (Studio)",
        "Cover Art (Recording)",
        "Cover Art (Performance)",
        "Cover Art (Movie Scene)",
        "Cover Art (Colored Fish)",
        "Cover Art (Illustration)",
        "Cover Art (Band Logo)",
        "Cover Art (Publisher Logo)"
    ];
}
