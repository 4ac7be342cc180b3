/*
 * Holds the first 42 bytes of a FLAC stream: the "fLaC" marker, the first metadata block header,
 * and the 34-byte STREAMINFO body split into 18 bytes of fields and the 16-byte MD5.
 * LoadFromStream and SaveToStream handle them in that same order.
 */
#nullable enable
using System.IO;
using System.Text;

namespace ZalreLia.AudioFormats.Flac
{
    public class FlacHeader
    {
        public string? StreamMarker;
        public byte[] MetaDataBlockHeader = new byte[4];
        public byte[] Info = new byte[18];
        public byte[] Md5Sum = new byte[16];

        public void LoadFromStream(Stream stream)
        {
            // The reader leaves the caller's stream open.
            using var reader = new BinaryReader(stream, Encoding.ASCII, true);
            StreamMarker = new string(reader.ReadChars(4));

            MetaDataBlockHeader = reader.ReadBytes(4);

            Info = reader.ReadBytes(18);
            Md5Sum = reader.ReadBytes(16);
        }

        public void SaveToStream(Stream stream)
        {
            var marker = Encoding.ASCII.GetBytes(StreamMarker!);
            stream.Write(marker, 0, marker.Length);
            stream.Write(MetaDataBlockHeader, 0, MetaDataBlockHeader.Length);
            stream.Write(Info, 0, Info.Length);
            stream.Write(Md5Sum, 0, Md5Sum.Length);
        }

        public bool HeaderFound => StreamMarker == "fLaC";
    }
}
