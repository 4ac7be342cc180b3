/*
 * Keeps a fixed list of ID3v2 frame IDs and tests keys against it. The list includes several older
 * or nonstandard IDs, such as TYER, RVAD and TSOC. IsValidExtended builds on IsValid and also
 * accepts four named keys.
 */
namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// Valid ID3V2 Frames.
/// The Frame IDs are based on the ID3V2 Spec.
/// </summary>
public static class ValidId3V2Frames
{
    /// <summary>
    /// Order does not matter because lookups scan the whole list, so adding an ID here is all it
    /// takes to make that ID valid.
    /// </summary>
    private static readonly List<string> Frames = [
        "AENC",
        "ASPI",
        "APIC",
        "COMM",
        "COMR",
        "ENCR",
        "EQU2",
        "ETCO",
        "GEOB",
        "GRID",
        "LINK",
        "MCDI",
        "MLLT",
        "OWNE",
        "PRIV",
        "PCNT",
        "POPM",
        "POSS",
        "RBUF",
        "RVA2",
        "RVRB",
        "SEEK",
        "SIGN",
        "SYLT",
        "SYTC",
        "TALB",
        "TBPM",
        "TCMP",
        "TCOM",
        "TCON",
        "TCOP",
        "TDAT",
        "TDEN",
        "TDLY",
        "TDOR",
        "TDRC",
        "TDRL",
        "TDTG",
        "TENC",
        "TEXT",
        "TFLT",
        "TIPL",
        "TIT1",
        "TIT2",
        "TIT3",
        "TKEY",
        "TLAN",
        "TLEN",
        "TMCL",
        "TMED",
        "TMOO",
        "TOAL",
        "TOFN",
        "TOLY",
        "TOPE",
        "TOWN",
        "TPE1",
        "TPE2",
        "TPE3",
        "TPE4",
        "TPOS",
        "TPRO",
        "TPUB",
        "TRCK",
        "TRSN",
        "TRSO",
        "TSIZ",
        "TSO2",
        "TSOA",
        "TSOP",
        "TSOT",
        "TSRC",
        "TSSE",
        "TSST",
        "TSTU",
        "TXXX",
        "TYER",
        "UFID",
        "USER",
        "USLT",
        "WCOM",
        "WCOP",
        "WOAF",
        "WOAR",
        "WOAS",
        "WORS",
        "WPAY",
        "WPUB",
        "WXXX",
        "IPLS",
        "TORY",
        "RGAD",
        "TT22",
        "RVAD",
        "TSOC"
    ];

    /// <summary>
    /// Returns true if the key is a valid ID3 frame.
    /// </summary>
    public static bool IsValid(string key)
    {
        // Compares each entry by a linear, case-sensitive match, so a lowercase "talb" or a key
        // with trailing padding returns false.
        return Frames.IndexOf(key) > -1;
    }

    /// <summary>
    /// Returns true if the key is a valid ID3V2 frame
    /// Although these fire a warning, it will still work.
    /// </summary>
    public static bool IsValidExtended(string key)
    {
        // Checks the list first, so a listed key returns true without reaching the four explicit
        // comparisons, which use ordinal string equality.
        return IsValid(key) || key == "TCMP" || key == "IPLS" || key == "TORY" || key == "TYER";
    }
}
