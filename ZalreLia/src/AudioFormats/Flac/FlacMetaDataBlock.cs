/*
 * Holds one four-byte FLAC metadata block header buffer, zeroed at creation.
 */
namespace ZalreLia.AudioFormats.Flac
{
    public class FlacMetaDataBlock
    {
        public byte[] MetaDataBlockHeader = new byte[4];
    }
}
