/*
 * Helpers for reading and writing ID3v2 tags, all static and stateless. On the write side,
 * WriteEncodedStringNullTerminated calls WriteEncodedString and then adds a terminator sized for
 * the encoding, and the Length helpers count the bytes that the ASCII and UTF-8 paths emit. On the
 * read side, four bytes are pulled from the stream and decoded as either a sync-safe size or a
 * plain big-endian size. The remaining methods map encoding bytes, quality strings and ratings to
 * values, expand parenthesised ID3v1 genre references into names, and strip unsynchronisation
 * bytes.
 */
using System.Text;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats.ID3v1;

namespace ZalreLia.TagFormats.ID3v2;

public static class Id3V2Helpers
{
    /// <summary>
    /// Writes the text with no terminator. An empty string writes nothing for ASCII or UTF-8, but a
    /// lone BOM for Unicode; Undefined writes nothing at all.
    /// </summary>
    public static void WriteEncodedString(Stream stream, string data, Id3V2TextEncoding encoding)
    {
        switch (encoding)
        {
            case Id3V2TextEncoding.ASCII:
            {
                //encode with iso-8859-1 since that's the standard for ANSI strings
                byte[] rawData = Encoding.GetEncoding("ISO-8859-1").GetBytes(data);

                // For ISO-8859-1 this is empty only when data is empty, so the check also keeps
                // the data[0] read below in range.
                if (rawData.Length == 0)
                {
                    return;
                }

                //trim off a leading BOM, which encodes as '?'
                if (data[0] == '\uFEFF')
                {
                    // Each char is one byte in ISO-8859-1, so skipping byte 0 removes exactly the
                    // BOM's slot.
                    byte[] newData = rawData.Skip(1).Take((rawData.Length - 1)).ToArray();
                    stream.Write(newData, 0, newData.Length);
                    return;
                }

                stream.Write(rawData, 0, rawData.Length);
            
                break;
            }
            case Id3V2TextEncoding.UTF8:
            {
                // GetBytes adds no BOM here; a leading U+FEFF in the text is written as EF BB BF.
                byte[] rawData = Encoding.UTF8.GetBytes(data);

                if (rawData.Length == 0)
                {
                    return;
                }

                stream.Write(rawData, 0, rawData.Length);
            
                break;
            }
            case Id3V2TextEncoding.Unicode:
            {
                // Little-endian UTF-16 without a BOM; the preamble written below is FF FE.
                byte[] rawData = Encoding.Unicode.GetBytes(data);

                if (rawData.Length == 0)
                {
                    // Empty text still gets its BOM, so the field holds FF FE and the terminator
                    // follows.
                    byte[] preamble = Encoding.Unicode.GetPreamble();
                    stream.Write(preamble, 0, preamble.Length);
                    return;
                }

                // The BOM is added unless the text already starts with one; rawData has at least two
                // bytes here because UTF-16 emits two per char.
                if (rawData[0] != 0xFF || rawData[1] != 0xFE)
                {
                    // For "A" this gives FF FE followed by 41 00, four bytes in all.
                    byte[] preamble = Encoding.Unicode.GetPreamble();
                    stream.Write(preamble, 0, preamble.Length);
                }

                stream.Write(rawData, 0, rawData.Length);

                break;
            }
            //properly unencodable shit goes here
            default:
            {
                break;
            }
        }
    }

    /// <summary>
    /// The terminator width matches the encoding: one zero byte for ASCII and UTF-8, two for
    /// Unicode, and none for other encodings, which write no text either.
    /// </summary>
    public static void WriteEncodedStringNullTerminated(Stream stream, string data, Id3V2TextEncoding encoding)
    {
       WriteEncodedString(stream, data, encoding);

       switch (encoding)
       {
           case Id3V2TextEncoding.ASCII:
           case Id3V2TextEncoding.UTF8:
           {
               stream.WriteByte(0x00);
               break;
           }
           case Id3V2TextEncoding.Unicode:
           {
               stream.WriteByte(0x00);
               stream.WriteByte(0x00);
               break;
           }
       }
    }

    /// <summary>
    /// Mirrors the ASCII writer: drops one from the count when the text starts with a BOM. Counts
    /// characters, which match bytes for ISO-8859-1.
    /// </summary>
    public static int LengthOfASCIIString(string data)
    {
        if (data.Length != 0 && data[0] == '\uFEFF')
        {
            return data.Length - 1;
        }

        return data.Length;
    }

    /// <summary>
    /// Byte count, not char count: "é" counts 2. This matches what WriteEncodedString writes for
    /// UTF8.
    /// </summary>
    public static int LengthOfUtf8String(string data)
    {
        return Encoding.UTF8.GetBytes(data).Length;
    }

    /// <summary>
    /// Each byte carries 7 bits, so the multipliers are 2^21, 2^14 and 2^7; bytes 00 00 02 01 give
    /// 2*128+1 = 257. Needs at least four bytes.
    /// </summary>
    public static int DecodeSyncSafeInteger(byte[] data)
    {
        return (data[0] * 2097152 + data[1] * 16384 + data[2] * 128 + data[3]);
    }

    /// <summary>
    /// Not sync-safe: a plain big-endian 8-bit-per-byte value; bytes 00 00 02 01 give 513.
    /// </summary>
    public static int GetBigEndianInteger(this byte[] data)
    {
        return (data[0] * 16777216 + data[1] * 65536 + data[2] * 256 + data[3]);
    }

    /// <summary>
    /// Only 0, 1 and 3 are recognised. Byte 2 and any other value give Undefined, for which the
    /// writers emit nothing.
    /// </summary>
    public static Id3V2TextEncoding GetTextEncoding(byte b)
    {
        return b switch
        {
            0 => Id3V2TextEncoding.ASCII,
            1 => Id3V2TextEncoding.Unicode,
            3 => Id3V2TextEncoding.UTF8,
            _ => Id3V2TextEncoding.Undefined
        };
    }

    /// <summary>
    /// Returns the input unchanged.
    /// </summary>
    public static string MapMedia(string data)
    {
        return data;
    }

    /// <summary>
    /// Exact, case-sensitive matches on five strings; any other text, null included, gives unknown.
    /// </summary>
    public static TrackQuality MapQuality(string data)
    {
        if (string.Equals(data, "Excellent copy"))
        {
            return TrackQuality.awesome;
        }

        if (string.Equals(data, "Very good copy"))
        {
            return TrackQuality.may_be_glitchy;
        }

        if (string.Equals(data, "Good copy"))
        {
            return TrackQuality.probably_okay;
        }

        if (string.Equals(data, "Fair copy"))
        {
            return TrackQuality.maybe;
        }

        if (string.Equals(data, "Poor copy"))
        {
            return TrackQuality.bad;
        }

        return TrackQuality.unknown;
    }

    /// <summary>
    /// Inside leading parentheses, numbers become ID3v1 genre names and other text is kept as
    /// written, each item followed by ", ". For "(17)(6)" the loop appends two names and leaves
    /// data empty, and after trimming the trailing comma is cut. Text without a leading '(' is
    /// returned trimmed.
    /// </summary>
    public static string TranslateGenre(string genre)
    {
        Id3V1GenreObject genreObject = new Id3V1GenreObject();
        StringBuilder genreBuilder = new StringBuilder();
        string data = genre;

        // genre must be non-empty.
        if (genre[0] == '(')
        {
            while (data.Contains('('))
            {
                // Drops the '(' at the front of what remains.
                data = data.Substring(1);

                int index = data.IndexOf(')');
                if (index != -1)
                {
                    string toConvert = data.Substring(0, index);

                    if (int.TryParse(toConvert, out int number))
                    {
                        genreBuilder.Append(genreObject.Genre((byte)number) + ", ");
                    }
                    else
                    {
                        genreBuilder.Append(toConvert + ", ");
                    }

                    // Continues after the ')'; for "(17)Rock" data becomes "Rock".
                    data = data.Substring((index + 1));
                }
                else
                {
                    genreBuilder.Append(data + ", ");
                    break;
                }
            }
        }
        else
        {
            genreBuilder.Append(data);
            data = string.Empty;
        }

        string processedGenre = genreBuilder.ToString();

        // Any text after the last ')' is a refinement. If it equals the names already collected
        // (with commas and outer spaces removed), it replaces them; otherwise it is appended. For
        // "(17)Rock", the result is "Rock" when genre 17 is named "Rock".
        if (!string.IsNullOrEmpty(data))
        {
            string withoutCommas = processedGenre.Replace(",", "");
            withoutCommas = withoutCommas.Trim();

            if (withoutCommas != data)
            {
                processedGenre = processedGenre + data + ", ";
            }
            else
            {
                processedGenre = data;
            }
        }

        processedGenre = processedGenre.Trim();

        // Only results built from parentheses end in ", ", so only they lose the trailing comma.
        if (genre[0] == '(' && processedGenre[processedGenre.Length - 1] == ',')
        {
            processedGenre = processedGenre.Substring(0, (processedGenre.Length - 1));
        }

        return processedGenre;
    }

    /// <summary>
    /// Tests the first char only; key must be non-empty.
    /// </summary>
    public static bool IsExperimentalFrame(string key)
    {
        if (key[0] == 'X' || key[0] == 'Y' || key[0] == 'Z')
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Joins the decimal values of the first four bytes with no separator; 00 00 02 01 gives
    /// "0021".
    /// </summary>
    private static string DataToString(byte[] data)
    {
        StringBuilder builder = new StringBuilder();

        for (int i = 0; i < 4; i++)
        {
            builder.Append(data[i]);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Reads exactly four bytes, so the stream advances by 4, and ReadExactly throws if it ends
    /// first. Returns the sync-safe size and, through asString, the raw bytes as text.
    /// </summary>
    public static int GetId3V2SyncSafeSizeFromStream(Stream stream, out string asString)
    {
        byte[] rawData = new byte[4];
        stream.ReadExactly(rawData, 0, 4);
        asString = DataToString(rawData);
        return Id3V2Helpers.DecodeSyncSafeInteger(rawData);
    }

    /// <summary>
    /// Same read as above, but decoded as a plain big-endian value, so 00 00 02 01 gives 513 rather
    /// than 257.
    /// </summary>
    public static int GetId3V2SizeFromStream(Stream stream, out string asString)
    {
        byte[] rawData = new byte[4];
        stream.ReadExactly(rawData, 0, 4);
        asString = DataToString(rawData);
        return Id3V2Helpers.GetBigEndianInteger(rawData);
    }

    public static int GetId3V2SizeFromStream(Stream stream)
    {
        byte[] rawData = new byte[4];
        stream.ReadExactly(rawData, 0, 4);
        return Id3V2Helpers.GetBigEndianInteger(rawData);
    }

    /// <summary>
    /// char.IsLetterOrDigit also accepts lowercase and non-ASCII letters, so "abc1" passes.
    /// </summary>
    public static bool IsValidId3V2Key(string key)
    {
        if (key.Length != 4)
        {
            return false;
        }

        return char.IsLetterOrDigit(key[0]) && char.IsLetterOrDigit(key[1]) && char.IsLetterOrDigit(key[2]) && char.IsLetterOrDigit(key[3]);
    }

    /// <summary>
    /// Removes the zero after each FF: FF 00 E0 becomes FF E0. Only one zero is dropped per FF, so
    /// FF 00 00 becomes FF 00. newSize is the output length.
    /// </summary>
    public static byte[] ResynchronizeData(byte[] data, out long newSize)
    {
        MemoryStream stream = new MemoryStream();

        int i;

        for (i = 0; i < data.Length; i++)
        {
            byte currentValue = data[i];

            if (i < (data.Length - 1))
            {
                byte nextValue = data[i + 1];

                //Have to skip the unsynchronisation bit
                if (currentValue == 0xFF && nextValue == 0x00)
                {
                    stream.WriteByte(currentValue);
                    // Skips the 00 that follows the FF just written.
                    i++;
                }
                else
                {
                    stream.WriteByte(currentValue);
                }
            }
            else
            {
                stream.WriteByte(currentValue);
            }
        }

        if (i < data.Length)
        {
            stream.WriteByte(data[i]);
        }

        // Rewinds so the whole buffer can be copied out.
        stream.Position = 0;
        newSize = stream.Length;
        byte[] returnData = new byte[newSize];
        stream.ReadExactly(returnData, 0, (int)newSize);
        return returnData;
    }

    /// <summary>
    /// Maps specific byte rating values to preference labels; for example 204 and 229 both give
    /// "VERY GOOD". Any value not listed, such as 128, gives an empty string.
    /// </summary>
    public static string ConvertRatingToMmjbPreference(int rating)
    {
        switch (rating)
        {
            case 255:
                return "EXCELLENT";
            case 204:
            case 229:
                return "VERY GOOD";
            case 153:
            case 178:
                return "GOOD";
            case 127:
                return "FAIR";
            case 76:
            case 102:
                return "POOR";
            case 25:
            case 51:
                return "BAD TASTE";
            default:
                return string.Empty;
        }
    }
}
