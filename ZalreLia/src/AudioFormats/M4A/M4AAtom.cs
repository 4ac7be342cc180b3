/*
 * Reads one M4A atom header from a stream, recording where it starts, then its four-byte size and
 * four-byte name.
 */
using System.IO;

namespace ZalreLia.AudioFormats.M4A;

public class M4AAtom
{
    public string Key;
    public int AtomSize;
    public int Id;
    public int ParentId;
    public string Name;
    public uint Size;
    public long Offset;

    public M4AAtom()
    {
    }

    public M4AAtom(string key)
    {
        Key = key;
    }

    public void LoadFromStream(Stream stream)
    {
        using BinaryReader reader = new(stream, System.Text.Encoding.ASCII, true);
        // Captured before either read so Offset marks the atom's first byte.
        Offset = stream.Position;
        Size = M4AHelpers.ReadBigEndian(stream, 4);
        Name = M4AHelpers.GetString(stream, 4u);
    }
}
