namespace ZalreLia.TagFormats.ID3v2;

public static class Id3V2UnhandledFrames
{
    #region Variables

    private static readonly List<string> Frames = ["AENC", "ASPI", "COMR", "ENCR", "EQU2", "GEOB", "GRID", "LINK", "MCDI",
        "PRIV", "SEEK", "SIGN", "SYLT", "UFID", "USER"];

    #endregion
    #region Public Methods

    /// <summary>
    /// Exact, case-sensitive match on the four-character key. Every key here is also accepted by
    /// ValidId3V2Frames.
    /// </summary>
    public static bool IsUnhandledFrame(string key)
    {
        return Frames.IndexOf(key) > -1;
    }
}

#endregion
