/*
 * Static helpers shared by the tag readers and writers. The stream routines read fixed-size or
 * NUL-terminated text as Latin-1, UTF-8 or UTF-16, and write four-byte big-endian and sync-safe
 * sizes. The rest map ratings, quality labels, MIME types and file extensions, pick a track's
 * rating for the active user, toggle a file's read-only attribute and copy every field from a
 * getter into a setter. The stream readers start at the caller's current position and advance past
 * what they consume, so callers must invoke them in the order the fields appear in the data. No
 * state is kept between calls.
 */
using ZalreLia.Abstractions.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using ZalreLia.TagFormats.ID3v2;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
namespace ZalreLia.Helpers
{
    public static class ValviDexHelpers
    {
        public static bool ContainsUnicodeCharacter(string input)
        {
            // True when any character lies above 255, outside what one Latin-1 byte can hold; an
            // empty string gives false.
            return input.Any(c => c > 255);
        }

        /// <summary>
        /// Utility method to check if an individual bit is set within a byte value.
        /// </summary>
        public static bool GetBit(this byte b, int bitNumber)
        {
            // Bit 0 is the least significant bit. For b = 0x05, bits 0 and 2 are set and all
            // others are clear.
            return (b & (1 << bitNumber)) != 0;
        }

        /// <summary>
        /// Splits on '|', ignores one trailing empty field, then returns true for any field count
        /// other than two. "A|B|" gives two fields and false, "A|B|C" gives three and true, and "A"
        /// gives one and true. Null or empty input returns false before splitting.
        /// </summary>
        public static bool DescribesMultipleArtists(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return false;
            }

            var fields = data.Split('|').ToList();
            if (fields[^1] == string.Empty)
            {
                fields.RemoveAt(fields.Count - 1);
            }

            return fields.Count != 2;
        }

        private static Id3V2POPMFrame? FindPopmFrame(string email, List<Id3V2POPMFrame> ratings)
        {
            // Compares e-mails ignoring case under the invariant culture. The first match in list
            // order wins, and null is returned when none matches.
            return ratings.FirstOrDefault(k => k.EMail.Equals(
                email,
                StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Chooses one POPM rating through a fixed fallback chain: the forced or active user's
        /// name, then the active user's mapped names, then any frame when the user is the default
        /// one and unmatched ratings apply, then the fixed player name, then the first frame.
        /// Without settings or a user manager it takes the first frame directly. An empty list
        /// always ends at 0.
        /// </summary>
        public static int GetRatingFromList(IIMTagSettings? session, List<Id3V2POPMFrame> ratings)
        {
            if (session is { UserManager: not null })
            {
                // Step 1: Try for email in settings (or measurement email)
                var forced = session.ForceRatingUserId != -1
                    ? session.UserManager.GetUserById(session.ForceRatingUserId)
                    : null;
                // A ForceRatingUserId of -1 means no forced user. When the forced lookup returns
                // null, the active user name is used instead.
                var email = forced?.UserName ?? session.ActiveUserName;
                var rating = FindPopmFrame(email, ratings);
                if (rating != null)
                {
                    return rating.Rating;
                }

                // Step 2: Try for user mappings (including M&M).
                // Data for this user ALREADY set to be active by settings.
                var index = session.UserManager.GetUserIndexByUserId(session.ActiveUserId);
                // A negative index is replaced by 0, so the first user's mappings are tried rather
                // than skipping this step.
                if (index < 0)
                { // error correction
                    index = 0;
                }
                var user = session.UserManager.GetUserByIndex(index);
                if (user != null)
                {
                    // Mapped names are tried in their stored order, and the first name that has a
                    // frame wins.
                    foreach (var name in user.Mappings)
                    { // List<string>
                        rating = FindPopmFrame(name, ratings);
                        if (rating != null)
                        {
                            return rating.Rating;
                        }
                    }
                }

                // Step 3: Try if user is "Default" -> get any rating
                if (session.ApplyUnmatchedRating && ratings.Count > 0 && session.IsDefaultUser)
                {
                    // This runs only when unmatched ratings are enabled, the list is non-empty and
                    // the user is the default one. It returns the first frame whatever its e-mail.
                    rating = ratings.First();
                    return rating.Rating;
                }

                // Step 4: Fallback - search for 'Windows Media Player 9 Series'
                rating = FindPopmFrame("Windows Media Player 9 Series", ratings);
                if (rating != null)
                {
                    return rating.Rating;
                }

                // No named match exists at this point. An empty list gives 0; otherwise the first
                // frame's rating is used.
                if (ratings.Count == 0)
                {
                    return 0;
                }

                var id3V2PopmFrame = ratings.FirstOrDefault();
                return id3V2PopmFrame?.Rating ?? 0;
            }
            else
            {
                // Without a settings object or a user manager, no name matching is done at all.
                var firstDefaultRating = ratings.FirstOrDefault();
                return firstDefaultRating?.Rating ?? 0;
            }
        }

        /// <summary>
        /// Reads "email=rating" pairs separated by ';' into rating frames. An entry without '=' is
        /// a bare rating with an empty email, and a number that fails to parse becomes 0. Empty
        /// text gives no frame.
        /// </summary>
        public static List<Id3V2POPMFrame> ParseRatingPairs(string text)
        {
            var result = new List<Id3V2POPMFrame>();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }

            foreach (var entry in text.Split(';'))
            {
                var position = entry.IndexOf('=');
                int.TryParse(position == -1 ? entry : entry[(position + 1)..], out var rating);
                result.Add(new Id3V2POPMFrame("POPM")
                {
                    EMail = position == -1 ? string.Empty : entry[..position],
                    Rating = (byte)rating
                });
            }

            return result;
        }

        public static bool IsNumericChar(char c)
        {
            // Only the ASCII digits 0 to 9 count. Unlike char.IsDigit, other Unicode digit
            // characters give false.
            return c switch
            {
                '0' or '1' or '2' or '3' or '4' or '5' or '6' or '7' or '8' or '9' => true,
                _ => false,
            };
        }

        /// <summary>
        /// Treats the block as empty when every byte from index 3 up to the second-to-last is zero
        /// and the last byte is 255. The first three bytes are not checked. The array must hold at
        /// least one byte because the last element is always read.
        /// </summary>
        public static bool CheckEmptyId3V1Tag(byte[] data)
        {
            for (var index = 3; index < data.Length - 1; ++index)
                if (data[index] != 0)
                    return false;
            return data[data.Length - 1] == 255;
        }

        /// <summary>
        /// Copies at most length bytes from the source's current position in 64 KB chunks, stopping
        /// early when the source returns 0 bytes. With length 0 the first read asks for 0 bytes,
        /// gets 0 and breaks, so nothing is written. Example: length 150000 reads 65536, 65536,
        /// then 18928.
        /// </summary>
        public static void CopyStream(Stream source, Stream dest, long length)
        {
            const int bufferSize = 64 * 1024; // 64KB buffer
            byte[] data = new byte[bufferSize];
            long bytesCopied = 0;
            
            do
            {
                // The minimum is at most 65536, so it fits in an int even when length is very
                // large.
                var bytesToRead = (int)Math.Min(length - bytesCopied, bufferSize);
                var bytesRead = source.Read(data, 0, bytesToRead);
                if (bytesRead == 0)
                    break;
                dest.Write(data, 0, bytesRead);
                bytesCopied += bytesRead;
            } while (bytesCopied < length);
        }


        /// <summary>
        /// Writes size as four big-endian bytes, most significant first. Example: 300 writes 0, 0,
        /// 1, 44, because 300 / 256 = 1 and 300 % 256 = 44.
        /// </summary>
        public static void WriteSize(this Stream stream, int size)
        {
            var highByte = (byte)(size / 16777216);
            stream.WriteByte(highByte);
            var low24Bits = size % 16777216;
            var secondByte = (byte)(low24Bits / 65536);
            stream.WriteByte(secondByte);
            var low16Bits = low24Bits % 65536;
            var thirdByte = (byte)(low16Bits / 256);
            stream.WriteByte(thirdByte);
            var lowByte = (byte)(low16Bits % 256);
            stream.WriteByte(lowByte);
        }

        /// <summary>
        /// Writes size as four bytes of seven bits each, most significant first, in the ID3v2
        /// sync-safe layout. While the value is below 268435456, no byte sets its top bit. Example:
        /// 300 writes 0, 0, 2, 44, because 300 / 128 = 2 and 300 % 128 = 44.
        /// </summary>
        public static void WriteSyncSafeInteger(this Stream stream, int size)
        {
            var highByte = (byte)(size / 2097152);
            stream.WriteByte(highByte);
            var low21Bits = size % 2097152;
            var secondByte = (byte)(low21Bits / 16384);
            stream.WriteByte(secondByte);
            var low14Bits = low21Bits % 16384;
            var thirdByte = (byte)(low14Bits / 128);
            stream.WriteByte(thirdByte);
            var lowByte = (byte)(low14Bits % 128);
            stream.WriteByte(lowByte);
        }

        public static void WriteNullTermination(Stream stream)
        {
            // This single zero byte is the terminator that GetZeroStringLength counts as its extra
            // 1.
            stream.WriteByte(0);
        }

        public static string ZeroPadString(int value, int len)
        {
            // Pads with leading zeros to at least len digits: (7, 3) gives "007". A longer number
            // is not cut, so (1234, 2) gives "1234".
            return string.Format("{0:D" + len.ToString() + "}", value);
        }

        /// <summary>
        /// Builds an ISO 8601-style date from only the parts present. A non-positive year gives an
        /// empty string, and a missing month or day stops after the four-digit year. The time is
        /// appended only when Hours is above 0. Example: 2001-3-5 14:02:09 gives
        /// "2001-03-05T14:02:09", while the same date at 00:30 gives just "2001-03-05".
        /// </summary>
        public static string GetDateTimeStringForSave(ImDate date)
        {
            var data = string.Empty;
            if (date.Year <= 0)
            {
                return data;
            }

            data = $"{date.Year:D4}";

            if (date.Month <= 0 || date.Day <= 0)
            {
                return data;
            }

            data += $"-{date.Month:D2}-{date.Day:D2}";
            if (date.Hours > 0)
            {
                data += $"T{date.Hours:D2}:{date.Minutes:D2}:{date.Seconds:D2}";
            }

            return data;
        }

        /// <summary>
        /// Keeps every character except NUL and anything above 250, so characters 251 to 255 and
        /// all non-Latin text are dropped too. Example: "a\0b" becomes "ab".
        /// </summary>
        public static string ExtendedNullReplace(string data)
        {
            var stringBuilder = new StringBuilder();
            for (var index = 0; index < data.Length; ++index)
            {
                var ch = data[index];
                if (ch != (char)0 && ch <= 250)
                    stringBuilder.Append(ch);
            }

            return stringBuilder.ToString();
        }

        private static void EnsureRemaining(Stream stream, int length)
        {
            // Only seekable streams are checked here. For other streams, ReadExactly throws
            // EndOfStreamException when the data runs out.
            if (stream.CanSeek && length > stream.Length - stream.Position)
                throw new EndOfStreamException();
        }

        /// <summary>
        /// Reads exactly length bytes and maps each byte to one Latin-1 character, so the result
        /// has length characters, including any NULs. A negative length returns an empty string
        /// without reading. A seekable stream with too few bytes left throws EndOfStreamException
        /// before anything is consumed.
        /// </summary>
        public static string GetFixedSizeString(this Stream stream, int length)
        {
            if (length < 0)
                return string.Empty;
            EnsureRemaining(stream, length);

            const int bufferSize = 1024;
            // Up to 1024 bytes go on the stack, which avoids a heap array for short fields. Both
            // branches decode the same way.
            if (length <= bufferSize)
            {
                // Use stack allocation for small lengths
                Span<byte> data = stackalloc byte[length];
                stream.ReadExactly(data);
                return Encoding.Latin1.GetString(data);
            }
            else
            {
                // Use exact size allocation for larger lengths
                byte[] data = new byte[length];
                stream.ReadExactly(data, 0, length);
                return Encoding.Latin1.GetString(data);
            }
        }

        /// <summary>
        /// Decodes length bytes as UTF-8, so the character count can be lower than length. The
        /// remaining-bytes test reads stream.Length, so the stream must support it. Too few bytes
        /// give an empty string without reading, whereas the Latin-1 reader throws in that case.
        /// </summary>
        public static string GetFixedSizeStringUtf8(Stream stream, int length)
        {
            if (stream.Position + length > stream.Length)
                return string.Empty;
            if (length < 0)
                return string.Empty;
            
            const int bufferSize = 1024;
            if (length <= bufferSize)
            {
                // Use stack allocation for small lengths
                Span<byte> data = stackalloc byte[length];
                stream.ReadExactly(data);
                return Encoding.UTF8.GetString(data);
            }
            else
            {
                // Use exact size allocation for larger lengths
                byte[] data = new byte[length];
                stream.ReadExactly(data, 0, length);
                return Encoding.UTF8.GetString(data);
            }
        }

        /// <summary>
        /// Reads single bytes up to and including the first zero, or until the position reaches the
        /// end, turning each byte into the char of the same value. Trailing NULs and spaces are
        /// trimmed, so trailing spaces in the text itself are removed too. Example: "ab " followed
        /// by 0 gives "ab".
        /// </summary>
        public static string GetNullTerminatedString(Stream stream)
        {
            var trimChars = new char[2] { '\0', ' ' };
            var stringBuilder = new StringBuilder();
            // Starts non-zero so the loop body runs at least once.
            var lastByte = byte.MaxValue;
            while (lastByte != 0)
            {
                lastByte = (byte)stream.ReadByte();
                stringBuilder.Append((char)lastByte);
                // Stops at the end of the stream even without a terminator; the last byte read has
                // already been appended.
                if (stream.Position == stream.Length)
                    break;
            }

            return stringBuilder.ToString().TrimEnd(trimChars);
        }

        /// <summary>
        /// Same loop as GetNullTerminatedString, but the bytes are collected first and decoded
        /// together as UTF-8, so multi-byte characters are rebuilt whole. The same NUL and space
        /// trimming applies.
        /// </summary>
        public static string GetNullTerminatedStringUtf8(Stream stream)
        {
            var trimChars = new char[2] { '\0', ' ' };
            var data = new List<byte>();
            var lastByte = byte.MaxValue;
            while (lastByte != 0)
            {
                lastByte = (byte)stream.ReadByte();
                data.Add(lastByte);
                if (stream.Position == stream.Length)
                {
                    break;
                }
            }
            return Encoding.UTF8.GetString(data.ToArray()).TrimEnd(trimChars);
        }

        /// <summary>
        /// Byte size of the text when written as Latin-1 with one terminating zero: "abc" gives 4.
        /// Empty and "\0" both give 1, so a lone NUL is not counted twice.
        /// </summary>
        public static int GetZeroStringLength(string data)
        {
            if (data == "\0" || data == string.Empty)
                return 1;
            return 1 + data.Length;
        }

        /// <summary>
        /// UTF-8 counterpart that counts encoded bytes rather than characters, so "é", which takes
        /// two bytes, gives 3.
        /// </summary>
        public static int GetZeroStringLengthUtf8(string data)
        {
            if (data == "\0" || data == string.Empty)
                return 1;
            byte[] utf8Bytes = Encoding.UTF8.GetBytes(data);
            return 1 + utf8Bytes.Length;
        }

        /// <summary>
        /// Reads exactly length bytes as UTF-16 little-endian. With a leading FF FE mark, the mark
        /// is skipped and the text is cut at the first NUL. Without a mark, all bytes are decoded
        /// and any NULs stay. length must be at least 2, because the first two bytes are always
        /// inspected.
        /// </summary>
        public static string GetFixedSizeStringUnicode(Stream stream, int length)
        {
            EnsureRemaining(stream, length);
            const int bufferSize = 1024;
            string result;
            
            if (length <= bufferSize)
            {
                // Use stack allocation for small lengths
                Span<byte> data = stackalloc byte[length];
                stream.ReadExactly(data);
                
                // Example: bytes FF FE 41 00 00 00 give "A", while bytes 41 00 00 00 without a
                // mark give "A\0".
                if (data[0] == 255 && data[1] == 254)
                {
                    // Slice to skip BOM - much more efficient than copying
                    var unicodeData = data.Slice(2);
                    result = Encoding.Unicode.GetString(unicodeData);
                    var nulIndex = result.IndexOf('\0');
                    if (nulIndex != -1)
                        result = result.Substring(0, nulIndex);
                }
                else
                {
                    result = Encoding.Unicode.GetString(data);
                }
            }
            else
            {
                // Use array allocation for larger lengths
                byte[] data = new byte[length];
                stream.ReadExactly(data, 0, length);
                
                if (data[0] == 255 && data[1] == 254)
                {
                    // Skip BOM
                    var unicodeData = data[2..];
                    result = Encoding.Unicode.GetString(unicodeData);
                    var nulIndex = result.IndexOf('\0');
                    if (nulIndex != -1)
                        result = result.Substring(0, nulIndex);
                }
                else
                {
                    result = Encoding.Unicode.GetString(data);
                }
            }
            
            return result;
        }

        public static string GetFixedSizeStringUnicodeBom(Stream stream, int length)
        {
            // Reads exactly length bytes and decodes all of them as big-endian UTF-16. length must
            // be at least 2 because the first two bytes are read.
            EnsureRemaining(stream, length);
            const int bufferSize = 1024;
            
            if (length <= bufferSize)
            {
                // Use stack allocation for small lengths
                Span<byte> data = stackalloc byte[length];
                stream.ReadExactly(data);
                
                if (data[0] == 254 && data[1] == 255)
                {
                    return Encoding.BigEndianUnicode.GetString(data);
                }
                return Encoding.BigEndianUnicode.GetString(data);
            }
            else
            {
                // Use array allocation for larger lengths
                byte[] data = new byte[length];
                stream.ReadExactly(data, 0, length);
                
                if (data[0] == 254 && data[1] == 255)
                {
                    return Encoding.BigEndianUnicode.GetString(data);
                }
                return Encoding.BigEndianUnicode.GetString(data);
            }
        }

        /// <summary>
        /// Handles the mark like GetFixedSizeStringUnicode: a leading FF FE is skipped and the rest
        /// is decoded as UTF-16 little-endian. The text is not cut at a NUL, so embedded and
        /// trailing NULs come back in the string.
        /// </summary>
        public static string GetFixedSizeStringUnicodeKeepNulls(Stream stream, int length)
        {
            EnsureRemaining(stream, length);
            const int bufferSize = 1024;
            
            if (length <= bufferSize)
            {
                // Use stack allocation for small lengths
                Span<byte> data = stackalloc byte[length];
                stream.ReadExactly(data);
                
                if (data[0] == 255 && data[1] == 254)
                {
                    // Slice to skip BOM - much more efficient than copying
                    var unicodeData = data.Slice(2);
                    return Encoding.Unicode.GetString(unicodeData);
                }
                return Encoding.Unicode.GetString(data);
            }
            else
            {
                // Use array allocation for larger lengths
                byte[] data = new byte[length];
                stream.ReadExactly(data, 0, length);
                
                if (data[0] == 255 && data[1] == 254)
                {
                    // Skip BOM
                    var unicodeData = data[2..];
                    return Encoding.Unicode.GetString(unicodeData);
                }
                return Encoding.Unicode.GetString(data);
            }
        }

        /// <summary>
        /// Returns an empty string if the text contains any control character from 1 to 31,
        /// including tab, carriage return and line feed. NUL is not checked, so "a\0" passes
        /// unchanged.
        /// </summary>
        public static string ValidateString(string data)
        {
            for (var index = 1; index < 32; ++index)
            {
                if (data.Contains((char)index))
                    return string.Empty;
            }

            return data;
        }

        /// <summary>
        /// Reads a two-byte mark, then decodes the remaining length - 2 bytes as little-endian
        /// UTF-16 after FF FE, or big-endian after FE FF. Any other pair returns empty, with those
        /// two bytes already consumed. Example: length 10 leaves 8 bytes, so 4 characters are read.
        /// </summary>
        public static string GetFixedSizeUnicodeStringWithEndianCheck(Stream stream, int length)
        {
            var byteCount = length - 2;
            var firstByte = stream.ReadByte();
            var secondByte = stream.ReadByte();
            var isBigEndian = firstByte == 254 && secondByte == 255;
            // On a seekable stream the byte count is capped to what remains, and Math.Max keeps
            // that cap at zero or above. The minimum never exceeds byteCount, so it fits in an int.
            if (stream.CanSeek)
                byteCount = (int)Math.Min(byteCount, Math.Max(stream.Length - stream.Position, 0L));
            if (firstByte == 255 && secondByte == 254)
            {
                var charCount = byteCount / 2;
                // leaveOpen is true, so disposing the reader does not close the caller's stream.
                using (var binaryReader = new BinaryReader(stream, Encoding.Unicode, true))
                {
                    var chars = binaryReader.ReadChars(charCount);
                    var stringBuilder = new StringBuilder();
                    foreach (var ch in chars)
                        stringBuilder.Append(ch);
                    return stringBuilder.ToString();
                }
            }

            if (isBigEndian)
            {
                var charCount = byteCount / 2;
                using (var binaryReader = new BinaryReader(stream, Encoding.BigEndianUnicode, true))
                {
                    var chars = binaryReader.ReadChars(charCount);
                    var stringBuilder = new StringBuilder();
                    foreach (var ch in chars)
                        stringBuilder.Append(ch);
                    return stringBuilder.ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Skips two bytes unconditionally as a byte-order mark, then reads UTF-16 little-endian
        /// characters until a NUL. That NUL is appended and then removed along with any others. A
        /// decoding ArgumentException ends the loop and keeps what was read so far.
        /// </summary>
        public static string GetNullTerminatedStringUnicode(Stream stream)
        {
            stream.Position += 2L;
            // Any non-NUL start value makes the loop run at least once.
            var ch = 'ÿ';
            var stringBuilder = new StringBuilder();
            using (var binaryReader = new BinaryReader(stream, Encoding.Unicode, true))
            {
                while (ch != '\0')
                {
                    try
                    {
                        ch = binaryReader.ReadChar();
                        stringBuilder.Append(ch);
                    }
                    catch (ArgumentException)
                    {
                        break;
                    }
                }
            }

            return stringBuilder.ToString().Replace("\0", string.Empty);
        }

        /// <summary>
        /// Returns the bytes this text takes as UTF-16 with a two-byte mark, plus two more for a
        /// terminator when nullTerminated is set. The mark's two bytes are added unless the text
        /// already starts with one (encoded bytes 255 254). Example: "ab" encodes to 4
        /// bytes and becomes 6, or 8 when null-terminated. An empty string counts as 2, or 4 when
        /// null-terminated.
        /// </summary>
        public static int GetLengthOfUnicodeBomString(string data, bool nullTerminated = false)
        {
            var bytes = Encoding.Unicode.GetBytes(data);
            var length = bytes.Length;
            if (bytes.Length > 1)
            {
                if (bytes[0] != byte.MaxValue || bytes[1] != 254)
                    length += 2;
            }
            else if (string.IsNullOrEmpty(data))
                length = 2;

            if (nullTerminated)
            {
                length += 2;
            }

            return length;
        }

        public static string RemapQuality(TrackQuality quality)
        {
            // Each named quality maps to its label; any value without a case gives an empty
            // string.
            return quality switch
            {
                TrackQuality.Excellent => "Excellent copy",
                TrackQuality.VeryGood => "Very good copy",
                TrackQuality.Good => "Good copy",
                TrackQuality.Fair => "Fair copy",
                TrackQuality.Poor => "Poor copy",
                _ => string.Empty,
            };
        }

        public static TrackQuality GetTrackQuality(string quality)
        {
            // Parses an integer and casts it to the enum through byte. Text that is not an integer
            // gives 0.
            return int.TryParse(quality, out var result) ? (TrackQuality)(byte)result : 0;
        }

        /// <summary>
        /// Scales a 0 to 5 star value to the 0 to 255 range in steps of 51: "3" gives "153".
        /// Anything else, including "6" and non-numeric text, gives "0".
        /// </summary>
        public static string UpsizeSmallRating(string rating)
        {
            if (byte.TryParse(rating, out var stars))
            {
                switch (stars)
                {
                    case 0:
                        return 0.ToString();
                    case 1:
                        return 51.ToString();
                    case 2:
                        return 102.ToString();
                    case 3:
                        return 153.ToString();
                    case 4:
                        return 204.ToString();
                    case 5:
                        return 255.ToString();
                }
            }

            return 0.ToString();
        }

        /// <summary>
        /// Case-insensitive ordinal match against every entry of PictureTagTypes.PictureTypes; no
        /// match gives false.
        /// </summary>
        public static bool IsPicture(string value)
        {
            var found = false;
            foreach(var picType in PictureTagTypes.PictureTypes)
            {
                if (string.Equals(picType, value, StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Lower-cases the extension and drops one leading dot, so ".JPG" and "jpg" both give
        /// "image/jpg". Unknown extensions give an empty string.
        /// </summary>
        public static string GetMimeTypeFromExtension(string ext)
        {
            var str = ext.ToLower();
            if (str.StartsWith('.'))
                str = str.Substring(1);
            return str switch
            {
                "jpeg" => "image/jpeg",
                "jpg" => "image/jpg",
                "bmp" => "image/bitmap",
                "png" => "image/png",
                "gif" => "image/gif",
                "ico" => "image/ico",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Chooses the type from the extension alone, compared in upper case; the file's contents
        /// are never read. A name without an extension, or a null or empty name, gives Unknown.
        /// </summary>
        public static AudioFileTypes ActiveFileTypeFromFilename(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                return AudioFileTypes.Unknown;

            var extension = Path.GetExtension(filename).ToUpper();
            return extension switch
            {
                ".MP3" or ".MP2" => AudioFileTypes.Mp3,
                ".MPC" or ".MP+" => AudioFileTypes.Musepack,
                ".WMA" => AudioFileTypes.WindowsMediaAudio,
                ".APE" => AudioFileTypes.Monkeysaudio,
                ".FLA" or ".FLAC" => AudioFileTypes.Flac,
                ".OGG" => AudioFileTypes.Vorbis,
                ".ID32" => AudioFileTypes.ID3,
                ".L3" => AudioFileTypes.MagicInfo,
                ".M4A" or ".MP4" or ".M4B" or ".M4P" => AudioFileTypes.Mpeg4,
                ".AAC" => AudioFileTypes.Aac,
                ".WAV" or ".WAVE" => AudioFileTypes.Wav,
                ".WVC" or ".WV" => AudioFileTypes.WavPack,
                ".AIF" or ".AIFF" or ".AIFC" => AudioFileTypes.AIFF,
                ".DSF" => AudioFileTypes.DirectStreamDigital,
                _ => AudioFileTypes.Unknown,
            };
        }

        private static bool IsInTheRange(int start, int end, int val)
        {
            // Both bounds are inclusive.
            return val >= start && val <= end;
        }

        /// <summary>
        /// Used to "flip" incoming ratings to match the new MM-style ratings.
        /// If the user is typing values directly into the tag we can't do this here.
        /// </summary>
        public static int CorrectRatingBounds(int rating)
        {
            // NORMAL 25, 51, 76, 102, 127, 153, 178, 204, 229, 255

            switch (rating)
            {
                // The ten step values listed above pass through unchanged.
                case 255:
                    return rating;
                case 229:
                    return rating;
                case 204:
                    return rating;
                case 178:
                    return rating;
                case 153:
                    return rating;
                case 127:
                    return rating;
                case 102:
                    return rating;
                case 76:
                    return rating;
                case 51:
                    return rating;
                case 25:
                    return rating;
                default:
                    // Other values snap up to the next step. The ranges share endpoints and are
                    // tried in rising order, so each value lands in the lowest range that holds
                    // it. Examples: 0 and 10 give 25, 30 gives 51, and 128 gives 153. Negative
                    // values and values above 255 fall through to 0.
                    if (IsInTheRange(0, 25, rating))
                    {
                        return 25;
                    }

                    if (IsInTheRange(25, 51, rating))
                    {
                        return 51;
                    }

                    if (IsInTheRange(51, 76, rating))
                    {
                        return 76;
                    }

                    if (IsInTheRange(76, 102, rating))
                    {
                        return 102;
                    }

                    if (IsInTheRange(102, 127, rating))
                    {
                        // range from Id3V2 POPM - 103...127 ... etc
                        return 127;
                    }

                    if (IsInTheRange(127, 153, rating))
                    {
                        return 153;
                    }

                    if (IsInTheRange(153, 178, rating))
                    {
                        return 178;
                    }

                    if (IsInTheRange(178, 204, rating))
                    {
                        return 204;
                    }

                    if (IsInTheRange(204, 229, rating))
                    {
                        return 229;
                    }

                    if (IsInTheRange(229, 255, rating))
                    {
                        return 255;
                    }

                    // Nothing matches (shouldn't happen)
                    return 0;
            }
        }

        /// <summary>
        /// Only MP3 and the ID3 file type count as carrying ID3v2.
        /// </summary>
        public static bool SupportsId3V2(AudioFileTypes fileType) => fileType == AudioFileTypes.Mp3 || fileType == AudioFileTypes.ID3;

        /// <summary>
        /// Does the specified file type support Lyrics3V2.
        /// </summary>
        /// <param name="fileType">The file type.</param>
        /// <returns>
        /// A boolean value.
        /// </returns>
        public static bool SupportsLyrics3V2(AudioFileTypes fileType) => fileType == AudioFileTypes.Mp3 || fileType == AudioFileTypes.MagicInfo;

        /// <summary>
        /// Does the specified file type support Apev2.
        /// </summary>
        /// <param name="fileType">The file type.</param>
        /// <returns>
        /// A boolean value.
        /// </returns>
        public static bool SupportsApev2(AudioFileTypes fileType) => fileType == AudioFileTypes.Aac || fileType == AudioFileTypes.WavPack || fileType == AudioFileTypes.Monkeysaudio || fileType == AudioFileTypes.Mp3 || fileType == AudioFileTypes.Musepack;

        /// <summary>
        /// ID3v1 is accepted for AAC, WavPack, FLAC, Monkey's Audio, MP3 and Musepack.
        /// </summary>
        public static bool SupportsId3V1(AudioFileTypes fileType) => fileType == AudioFileTypes.Aac || fileType == AudioFileTypes.WavPack || fileType == AudioFileTypes.Flac || fileType == AudioFileTypes.Monkeysaudio || fileType == AudioFileTypes.Mp3 || fileType == AudioFileTypes.Musepack;

        public static bool FileIsReadOnly(string filename)
        {
            var fi = new FileInfo(filename);
            return fi.IsReadOnly;
        }

        /// <summary>
        /// Removes the read only attribute from a file
        /// preserving any other attributes set.
        /// </summary>
        /// <returns>Returns <span class="keyword"><b>true</b> </span>
        /// upon success.</returns>
        /// <param name="filename">
        /// The filename of the file to modify.
        /// </param>
        public static bool RemoveReadOnlyAttribute(string filename)
        {
            // XOR clears the read-only flag only because the check guarantees it is set; all other
            // attributes are kept.
            var fa = File.GetAttributes(filename);
            // See we have the ReadOnly attribute
            if ((fa & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // Remove that attribute value ..
                File.SetAttributes(filename,
                    fa ^ FileAttributes.ReadOnly);
            }

            // The result is read back from the file, so a change that did not take effect returns
            // false.
            return !FileIsReadOnly(filename);
        }

        /// <summary>
        /// Adds the read-only attribute to a file
        /// preserving any other attributes which
        /// the file currently contains.
        /// </summary>
        /// <param name="filename">
        /// The full path of the file to apply the
        /// read-only attribute to.
        /// </param>
        public static void AddReadOnlyAttribute(string filename)
        {
            // OR adds the flag and leaves every other attribute as it was. Applying it to a file
            // that is already read-only changes nothing.
            var fa = File.GetAttributes(filename);
            File.SetAttributes(filename, fa | FileAttributes.ReadOnly);
        }
        /// <summary>
        /// Copies every field of the getter into the setter, one call at a time. The CD and track
        /// pairs are rebuilt into ImTrackNumber values. Ratings are passed twice: first the full
        /// frame list, then, when the single Rating is above 0, a list holding one new POPM frame.
        /// A new field must be added here explicitly or it is not copied.
        /// </summary>
        public static void SetTagFieldsFromGetter(ITagPropertyGetter getter, ITagPropertySetter setter)
        {
            setter.SetAccurateRipId(getter.AccurateRipId);
            setter.SetAcoustId(getter.AcoustId);
            setter.SetAcoustIdFingerprint(getter.AcoustIdFingerprint);
            setter.SetAlbum(getter.Album);
            setter.SetAlbumArtist(getter.AlbumArtist);
            setter.SetAlbumArtistSortOrder(getter.AlbumArtistSortOrder);
            setter.SetAlbumSortOrder(getter.AlbumSortOrder);
            setter.SetAlbumSubtitle(getter.AlbumSubtitle);
            setter.SetAlbumversion(getter.Albumversion);
            setter.SetArtist(getter.Artist);
            setter.SetArtistSortOrder(getter.ArtistSortOrder);
            setter.SetArtistUrl(getter.ArtistUrl);
            setter.SetAudioFileUrl(getter.AudioFileUrl);
            setter.SetBandOrchestra(getter.BandOrchestra);
            setter.SetBiography(getter.Biography);
            setter.SetBpm(getter.Bpm);
            // The current and total CD counts travel together as one ImTrackNumber value.
            var cd = new ImTrackNumber
            {
                Current = getter.CurrentCd,
                Total = getter.TotalCds
            };
            setter.SetCd(cd);
            setter.SetCatalogNumber(getter.CatalogNumber);
            setter.SetComment(getter.Comment);
            setter.SetCommercialUrl(getter.CommercialUrl);
            setter.SetComposer(getter.Composer);
            setter.SetConductor(getter.Conductor);
            setter.SetContentGroupDescription(getter.ContentGroupDescription);
            setter.SetCopyright(getter.Copyright);
            setter.SetCustomTagField1(getter.CustomTagField1);
            setter.SetCustomTagField2(getter.CustomTagField2);
            setter.SetCustomTagField3(getter.CustomTagField3);
            setter.SetCustomTagField4(getter.CustomTagField4);
            setter.SetCustomTagField5(getter.CustomTagField5);
            setter.SetCustomTagField6(getter.CustomTagField6);
            setter.SetCustomTagField7(getter.CustomTagField7);
            setter.SetCustomTagField8(getter.CustomTagField8);
            setter.SetCustomTagField9(getter.CustomTagField9);
            setter.SetCustomTagField10(getter.CustomTagField10);
            setter.SetEncodedBy(getter.EncodedBy);
            setter.SetGenre(getter.Genre);
            setter.SetIsrc(getter.ISRC);
            setter.SetInitialKey(getter.InitialKey);
            setter.SetInvolvedPeoples(getter.InvolvedPeoples);
            setter.SetLanguage(getter.Language);
            setter.SetLyricist(getter.Lyricist);
            setter.SetLyrics(getter.Lyrics);
            setter.SetMedia(getter.Media);
            setter.SetMood(getter.Mood);
            setter.SetMultipleArtists(getter.MultipleArtists);
            setter.SetMusicBrainzAlbumId(getter.MusicBrainzAlbumId);
            setter.SetMusicBrainzArtistId(getter.MusicBrainzArtistId);
            setter.SetMusicBrainzRecordingId(getter.MusicBrainzRecordingId);
            setter.SetDiscogsReleaseId(getter.DiscogsReleaseId);
            setter.SetDiscogsArtistId(getter.DiscogsArtistId);
            setter.SetMusicianCreditsList(getter.MusicianCreditsList);
            setter.SetObscure(getter.Obscure);
            setter.SetOriginalArtist(getter.OriginalArtist);
            setter.SetOriginalFilename(getter.OriginalFilename);
            setter.SetOriginalLyricist(getter.OriginalLyricist);
            setter.SetOriginalRecordingDate(getter.OriginalRecordingDate);
            setter.SetOriginalTitle(getter.OriginalTitle);
            setter.SetOwner(getter.Owner);
            setter.SetPartOfSeries(getter.PartOfSeries);
            setter.SetPictures(getter.Pictures);
            setter.SetPreference(getter.Preference);
            setter.SetProducedNotice(getter.ProducedNotice);
            setter.SetPublisher(getter.Publisher);
            setter.SetPublisherUrl(getter.PublisherUrl);
            setter.SetPuid(getter.Puid);
            setter.SetQuality(getter.Quality);
            setter.SetRadioStationUrl(getter.RadioStationUrl);
            setter.SetRating(getter.Ratings);
            // This second SetRating call comes after the copied list, so with a positive Rating
            // the setter last receives only this frame. Its e-mail is the fixed name "Helium", and
            // the rating is cast to byte.
            if (getter.Rating > 0)
            {
                var pop = new TagFormats.ID3v2.Id3V2POPMFrame("POPM")
                {
                    EMail = "Helium",
                    Rating = (byte)getter.Rating
                };
                var list = new List<IId3V2POPMFrame>
                {
                    pop
                };
                setter.SetRating(list);
            }
            setter.SetRecordingDate(getter.RecordingDate);
            setter.SetReleaseDate(getter.ReleaseDate);
            setter.SetReleaseType(getter.ReleaseType);
            setter.SetRemix(getter.Remix);
            setter.SetSituation(getter.Situation);
            setter.SetSoftwareSettings(getter.SoftwareSettings);
            setter.SetStudio(getter.Studio);
            setter.SetSubtitle(getter.Subtitle);
            setter.SetSubtracks(getter.Subtracks);
            setter.SetTaggingTime(getter.TaggingTime);
            setter.SetTempo(getter.Tempo);
            setter.SetTitle(getter.Title);
            setter.SetTitleSortOrder(getter.TitleSortOrder);
            setter.SetCdSubtitle(getter.CdSubtitle);
            var track = new ImTrackNumber
            {
                Current = getter.CurrentTrack,
                Total = getter.TotalTracks
            };
            setter.SetTrack(track);
            setter.SetTemperature(getter.Temperature);
        }
    }
}
