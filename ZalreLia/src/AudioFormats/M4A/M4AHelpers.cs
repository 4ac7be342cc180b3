/*
 * Byte-level helpers for MP4 atoms: every number in an atom is big-endian, and atom names are
 * four bytes read one byte per character (Latin-1), so '©' stays a single byte.
 */
using System.IO;
using System.Text;

namespace ZalreLia.AudioFormats.M4A;

public static class M4AHelpers
{
    /// <summary>
    /// Reads count bytes (at most 4) as one big-endian number: 00 00 01 2C gives 300. Reading
    /// past the end of the stream throws EndOfStreamException.
    /// </summary>
    public static uint ReadBigEndian(Stream stream, int count)
    {
        uint result = 0;
        for (var i = 0; i < count; i++)
        {
            var b = stream.ReadByte();
            if (b < 0)
            {
                throw new EndOfStreamException();
            }

            result = (result << 8) | (uint)b;
        }

        return result;
    }

    /// <summary>
    /// Reads count bytes as Latin-1 text, one character per byte.
    /// </summary>
    public static string GetString(Stream stream, uint count)
    {
        var buffer = new byte[count];
        stream.ReadExactly(buffer);
        return Encoding.Latin1.GetString(buffer);
    }

    /// <summary>
    /// Writes the value as 4 big-endian bytes; 300 is written as 00 00 01 2C.
    /// </summary>
    public static void WriteBigEndian(Stream stream, int value)
    {
        stream.WriteByte((byte)(value >> 24));
        stream.WriteByte((byte)(value >> 16));
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }
}
