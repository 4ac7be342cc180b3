/*
 * Holds the options that control how ID3v2 tags are saved, and the codes for text encoding.
 */
namespace ZalreLia.TagFormats.ID3v2;

#region Structs
/// <summary>
/// A new instance has every option false.
/// </summary>
public struct Id3V2TagModes
{
    public bool CompatibleMode; // Better compatibility. Not recommended.
    public bool TrueId3V24; // All v2.4.0 tags will be saved as v2.4.0 tags. No conversion.
    public bool SaveId3V24; // Write only ID3v2.4.0 tags
    public bool SavePCDJBPM; // Save BPM as PCDJ style (onkey, 160.01 bpm)
    public bool SaveMMJBRating; // Save BPM as MMJ stylerating
    public bool SaveOnlyDifferingSortOrder; // Do not delete sort order if it is spelled exactly as the tag itself.
    public bool NoFrameConversion; // Do not convert iTunes and Serato tags to their Id3V2 counterparts.
    public bool SaveInUnicode; // Save tag in UNICODE or UTF8
    public bool SaveInCompatibleID3v2Mode; // Save tags in Compatible ID3v2 mode
}
#endregion

#region Enums

/// <summary>
/// Values match the ID3v2 text encoding byte; 2 has no member, and Undefined is -1 so it can never
/// equal a byte read from a file.
/// </summary>
public enum Id3V2TextEncoding
{
    Undefined = -1,
    ASCII = 0,
    Unicode = 1,
    UTF8 = 3
}

#endregion
