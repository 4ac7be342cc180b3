/*
 * Holds a play-count frame as a single unsigned 32-bit big-endian value. It is read after the base
 * header and written back the same way, and its size is fixed at four bytes.
 */
using System.Buffers.Binary;
using System.Text;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2;

public class Id3V2PCNTFrame : Id3V2BaseTagFrame
{
    public Id3V2PCNTFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
    {
    }

    public uint Counter { get; set; }

    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        base.LoadFromStream(stream, unsynchroization);
        // ID3v2 stores the counter big-endian and BinaryReader reads little-endian, so the value is
        // reversed. With leaveOpen set to true the reader does not close the caller's stream.
        using var reader = new BinaryReader(stream, Encoding.ASCII, true);
        this.Counter = BinaryPrimitives.ReverseEndianness(reader.ReadUInt32());
    }

    public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
    {
        base.SaveToStream(stream, modes, session);
        using var writer = new BinaryWriter(stream, Encoding.ASCII, true);
        writer.Write(BinaryPrimitives.ReverseEndianness(this.Counter));
    }

    protected override void UpdateFrameSize(Id3V2TagModes modes)
    {
        // Always four bytes, matching the single uint written in SaveToStream.
        frameSize = 4;
    }

    protected override void Clear()
    {
        this.Counter = 0;
    }

    protected override bool GetExists()
    {
        // A counter of zero reports the frame as absent, so a reset count is never treated as
        // present.
        return this.Counter != 0;
    }
}
