namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// This class represents an Id3V2ExtendedHeader header within an id3v2 tag.
/// </summary>
public static class Id3V2ExtendedHeader
{
    public static int Decode(Stream stream)
    {
        byte[] size = new byte[10];
        stream.ReadExactly(size, 0, 10);
        return size.GetSyncSafeInteger() + 10;
    }
}
