/*
 * The chunk-offset table (stco) of the first track: where each chunk of audio data starts,
 * counted from the start of the file. When the atoms in front of the media data change size, every
 * entry has to move by the same amount.
 */
using System.IO;

namespace ZalreLia.AudioFormats.M4A;

public class M4AstcoAtom
{
    /// <summary>
    /// Position of the atom's data, just after its 4-byte size and 4-byte name. The data starts
    /// with 4 bytes of version and flags and the 4-byte entry count, so the entries start 8 bytes
    /// further on.
    /// </summary>
    public long Offset;
    public uint NumberOfEntries;
    public uint[] ChunkList = [];

    /// <summary>
    /// Reads the table from the stream, which must be positioned at the atom's data.
    /// </summary>
    public void LoadFromStream(Stream stream)
    {
        Offset = stream.Position;
        M4AHelpers.ReadBigEndian(stream, 4);
        NumberOfEntries = M4AHelpers.ReadBigEndian(stream, 4);
        ChunkList = new uint[NumberOfEntries];
        for (var i = 0; i < NumberOfEntries; i++)
        {
            ChunkList[i] = M4AHelpers.ReadBigEndian(stream, 4);
        }
    }
}
