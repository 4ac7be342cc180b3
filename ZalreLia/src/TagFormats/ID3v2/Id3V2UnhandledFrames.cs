/*
 * Holds a fixed list of ID3v2 frame IDs and answers whether a given ID is in it, marking frames to
 * leave untouched.
 */
namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// Valid ID3V2 Frames that aren't being handled.
/// </summary>
public static class Id3V2UnhandledFrames
{
    #region Variables

    private static readonly List<string> Frames = [
        "AENC",
        "ASPI",
        "COMR",
        "ENCR",
        "EQU2",
        "GEOB",
        "GRID",
        "LINK",
        "MCDI",
        "PRIV",
        "SEEK",
        "SIGN",
        "SYLT",
        "UFID",
        "USER"
    ];

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns true if the frame is an unhandled frame that shouldn't be messed with.
    /// Exact, case-sensitive match on the four-character key. Every key here is also accepted by
    /// ValidId3V2Frames.
    /// </summary>
    public static bool IsUnhandledFrame(string key)
    {
        // Uses an exact, case-sensitive match against the list, and any other key returns false.
        return Frames.IndexOf(key) > -1;
    }

    #endregion
}
