using System.IO;
using System.Text;

namespace ZalreLia.TagFormats.ID3v2
{
    public class Id3V2PCNTFrame : Id3V2BaseTagFrame
    {
        public Id3V2PCNTFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
        {
        }

        public uint Counter { get; set; }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            base.LoadFromStream(stream, unsynchroization);
            using BinaryReader reader = new(stream, Encoding.ASCII, true);
            // BinaryReader reads the four bytes little-endian.
            Counter = reader.ReadUInt32();
        }

        public override void SaveToStream(Stream stream, Id3V2TagModes modes, ZalreLia.Abstractions.Interfaces.IIMTagSettings session)
        {
            base.SaveToStream(stream, modes, session);
            using BinaryWriter writer = new(stream, Encoding.ASCII, true);
            writer.Write(Counter);
        }

        protected override void UpdateTagSize(Id3V2TagModes modes)
        {
            // Always four bytes, matching the single uint written in SaveToStream.
            frameSize = 4;
        }

        protected override void Clear()
        {
            Counter = 0;
        }

        protected override bool GetExists()
        {
            // A counter of zero reports the frame as absent, so a reset count is never treated as
            // present.
            return Counter != 0;
        }
    }
}
