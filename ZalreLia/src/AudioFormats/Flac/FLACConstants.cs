/*
 * Holds the FLAC stream marker, the image field prefix and the numeric codes that tell metadata
 * block types apart in block headers.
 */
namespace ZalreLia.AudioFormats.Flac;

public static class FlacConstants
{
    public const string FLAC_TAG_MARKER = "fLaC";
    public const string IMAGE_TAG = "IMAGE/";
    public const int HEADER_TYPE_PADDING = 1;
    public const int HEADER_TYPE_APPLICATION = 2;
    public const int HEADER_TYPE_SEEKTABLE = 3;
    public const int HEADER_TYPE_VORBIS_COMMENT = 4;
    public const int HEADER_TYPE_CUESHEET = 5;
    public const int HEADER_TYPE_PICTURE = 6;
}
