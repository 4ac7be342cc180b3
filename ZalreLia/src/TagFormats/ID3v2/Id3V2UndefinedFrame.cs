using System.IO;
using ZalreLia.Abstractions;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// Represents an unknown ID3v2 frame (not defined in the specification).
/// Preserves the original data as-is.
/// This ensures compatibility with other ID3v2 tools when modifying known frames.
/// </summary>
public class Id3V2UndefinedFrame : Id3V2BaseTagFrame
{
    private byte[] _data;

    public Id3V2UndefinedFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
    {
    }

    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        base.LoadFromStream(stream, unsynchroization);
        // On seekable streams, a declared frame size larger than the remaining bytes is rejected
        // before the buffer is allocated, so a corrupt size cannot force a huge allocation.
        if (stream.CanSeek && frameSize > stream.Length - stream.Position)
        {
            throw new EndOfStreamException();
        }
        // frameSize is set by the base header load; the payload is kept byte for byte so it can be
        // written back unchanged.
        _data = new byte[frameSize];
        stream.ReadExactly(_data, 0, _data.Length);
    }

    public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
    {
        base.SaveToStream(stream, modes, session);
        stream.Write(_data, 0, _data.Length);
    }

    protected override void UpdateFrameSize(Id3V2TagModes modes)
    {
        // The size always follows the stored bytes, since the payload is never re-encoded.
        frameSize = _data.Length;
    }

    protected override void Clear()
    {
        _data = null;
    }

    protected override bool GetExists()
    {
        return _data != null;
    }
}
