/*
 * Holds the markers and field identifiers for Lyrics3 tags.
 */
namespace ZalreLia.TagFormats.Lyrics3;

public static class Lyrics3Constants
{
    public const string LYRICS3_IMG_DELIMITER = "||";
    public const string LYRICS3_EMPTY_TIMESTAMP = "[00:00]";
    public const string LYRICS3_ID = "LYRICS200";
    public const string LYRICS3_HEAD_MARKER = "LYRICSBEGIN";
    /// <summary>
    /// LYRICS3_HEAD_MARKER followed by the IND field ID and a five-digit size, 00002.
    /// </summary>
    public const string LYRICS3_HEAD_MARKER_WRITE = "LYRICSBEGININD00002";
    /// <summary>
    /// The same text as LYRICS3_ID.
    /// </summary>
    public const string LYRICS3_FOOT = "LYRICS200";
    public const int LYRICS3_FOOTER_SIZE = 15;
    public const int LYRICS3_FRAME_SIZE_LENGTH = 5;
    /// <summary>
    /// The largest value that fits in LYRICS3_FRAME_SIZE_LENGTH digits: five nines.
    /// </summary>
    public const int LYRICS3_FRAME_MAX_LENGTH = 99999;

    public const string LYRICS3_INDICATION = "IND";
    public const string LYRICS3_LYRICS = "LYR";
    public const string LYRICS3_ADDITIONAL_INFORMATION = "INF";
    public const string LYRICS3_AUTHOR = "AUT";
    public const string LYRICS3_ALBUM = "EAL";
    public const string LYRICS3_ARTIST = "EAR";
    public const string LYRICS3_TITLE = "ETT";
    public const string LYRICS3_IMAGE_LINKS = "IMG";
}
