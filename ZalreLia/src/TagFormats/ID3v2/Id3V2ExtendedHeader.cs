namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// This class represents an Id3V2ExtendedHeader header within an id3v2 tag.
/// </summary>
public static class Id3V2ExtendedHeader
{
    /// <summary>
    /// Reads the size field and returns the bytes of the extended header that follow it: ID3v2.3
    /// counts only those bytes, ID3v2.4 counts the whole header in a sync-safe integer.
    /// </summary>
    public static int Decode(Stream stream, int majorVersion)
    {
        byte[] size = new byte[4];
        stream.ReadExactly(size, 0, 4);
        return majorVersion == 4 ? Id3V2Helpers.DecodeSyncSafeInteger(size) - 4 : size.GetBigEndianInteger();
    }
}
