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
    #region Variables

    /// <summary>
    /// Order does not matter because lookups scan the whole list, so adding an ID here is all it
    /// takes to make that ID valid.
    /// Mixes v2.3 and v2.4 IDs plus a few nonstandard ones, and the tag version is not checked, so
    /// a v2.4-only key passes inside a v2.3 tag.
    /// </summary>
    private static readonly List<string> Frames = [
        "AENC",
        "ASPI", // 2.4
        "APIC", // Album Artwork
        "COMM", // Comments
        "COMR",
        "ENCR",
        "EQU2", // 2.4
        "ETCO",
        "GEOB",
        "GRID",
        "LINK",
        "MCDI", // CD ID
        "MLLT",
        "OWNE",
        "PRIV",
        "PCNT",
        "POPM",
        "POSS",
        "RBUF",
        "RVA2", // 2.4
        "RVRB",
        "SEEK", // 2.4
        "SIGN", // 2.4
        "SYLT",
        "SYTC",
        "TALB", // Album/Movie/Show title
        "TBPM", // BPM (beats per minute)
        "TCMP", // iTunes Compilation Flag
        "TCOM", // Composer
        "TCON", // Content type
        "TCOP", // Copyright (c)
        "TDAT",
        "TDEN", //2.4
        "TDLY",
        "TDOR", //2.4
        "TDRC", //2.4
        "TDRL", //2.4
        "TDTG", //2.4
        "TENC",
        "TEXT",
        "TFLT",
        "TIPL", //2.4
        "TIT1", // Content group description
        "TIT2", // Title
        "TIT3", // Subtitle/Description refinement
        "TKEY", // Initial key
        "TLAN", // Language(s)
        "TLEN", // Length
        "TMCL", //2.4
        "TMED", // Media type
        "TMOO",
        "TOAL", // Original album/movie/show title
        "TOFN",
        "TOLY", // Original lyricist(s)/text writer(s)
        "TOPE", // Original artist(s)/performer(s)
        "TOWN", // File owner/licensee
        "TPE1", // Lead performer(s)/Soloist(s)
        "TPE2", // Band/orchestra/accompaniment
        "TPE3", // Conductor/performer refinement
        "TPE4", // Interpreted, remixed, or otherwise modified by
        "TPOS", // Part of a set
        "TPRO",
        "TPUB", // Publisher
        "TRCK", // Track number/Position in set
        "TRSN",
        "TRSO",
        "TSIZ",
        "TSO2", //2.4
        "TSOA", //2.4
        "TSOP", //2.4
        "TSOT", //2.4
        "TSRC",
        "TSSE", // Software/hardware and settings used for encoding
        "TSST", //2.4
        "TSTU", //2.4
        "TXXX", // User defined text information frame
        "TYER", // Year
        "UFID", // Unique file identifier
        "USER",
        "USLT", // Unsynchronized lyric/text transcription
        "WCOM",
        "WCOP",
        "WOAF",
        "WOAR",
        "WOAS",
        "WORS",
        "WPAY",
        "WPUB",
        "WXXX", // User defined URL link frame
        "IPLS",
        "TORY",
        // Invalid frames that are ID3v2.3 and 2.4 frames that were written incorrectly by a poorly-written tagger.
        "RGAD",
        "TT22",
        "RVAD",
        "TSOC"
    ];

    #endregion
    #region Public Methods

    /// <summary>
    /// Returns true if the key is a valid ID3 frame.
    /// Linear, case-sensitive search, so "tit2" is rejected. A null key returns false and does not
    /// throw.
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

    #endregion
}
