/*
 * Reports whether a frame ID is one of eight URL-frame IDs, matched exactly by a linear list scan.
 */
namespace ZalreLia.TagFormats.ID3v2;

public static class Id3V2WebFrames
{
    private static readonly List<string> Frames =
    [
        "WCOM",
        "WCOP",
        "WOAF",
        "WOAR",
        "WOAS",
        "WORS",
        "WPAY",
        "WPUB"
    ];

    public static bool IsWebFrame(string key)
    {
        return Frames.IndexOf(key) > -1;
    }
}
