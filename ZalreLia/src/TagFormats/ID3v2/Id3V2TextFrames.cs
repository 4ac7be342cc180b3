/*
 * Reports whether a frame ID is one of 52 fixed text-frame IDs, matched exactly and
 * case-sensitively.
 */
namespace ZalreLia.TagFormats.ID3v2;

public static class Id3V2TextFrames
{
    private static readonly List<string> Frames =
    [
        "TALB",
        "TBPM",
        "TCOM",
        "TCON",
        "TCOP",
        "TCMP",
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
        "TSOA",
        "TSOP",
        "TSOT",
        "TSRC",
        "TSSE",
        "TSST",
        "TSO2",
        "TSTU",
        "TYER",
        "TSOC"
    ];

    /// <summary>
    /// IndexOf does a linear scan using default string equality, which is ordinal; a null key
    /// returns false.
    /// </summary>
    public static bool IsTextFrame(string key)
    {
        return Frames.IndexOf(key) > -1;
    }
}
