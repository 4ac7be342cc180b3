/*
 * Extracts channels, frame count, bit depth, sample rate, duration and bitrate from an AIFF or
 * AIFC file given by path. GetProperties checks the FORM header and form type, then walks chunks
 * until it reaches COMM. It decodes that chunk's big-endian fields with the private readers and
 * its 80-bit sample rate with ConvertFromIeeeExtended. It returns as soon as COMM is read, so
 * later chunks are never visited; IsValid stays false if a header check fails or COMM is never
 * reached.
 */
using System;
using System.Text;
using System.IO;
namespace ZalreLia.AudioFormats.Aiff;

/**
 This utility class will read an AIFF file and will extract useful information to be
 used by a reading program.

 Notes
 1.  The information is limited to the information available in the COMM chunk.
 2.  Block alignment is not handled.  The files are assumed to have a block size of 0
     (no extra information can be found in the SSND chunk)
**/
public class AiffParser
{
    /// <summary>
    /// Struct to hold the basic AIFF file properties
    /// </summary>
    public struct AiffInfo
    {
        public int Channels;
        /// <summary>
        /// Frames, not single samples: each frame holds one sample per channel.
        /// </summary>
        public uint TotalFrames;
        public int BitsPerSample;
        public double SampleRate;
        public TimeSpan Duration;
        /// <summary>
        /// The uncompressed PCM rate worked out from rate, channels and bit depth, not measured
        /// from the data.
        /// </summary>
        public int BitRateKbps;
        public bool IsValid;
    }

    /// <summary>
    /// Opens an AIFF file and extracts basic properties (channels, bit depth, sample rate, duration, bitrate).
    /// </summary>
    /// <param name="filePath">Path to the AIFF file.</param>
    /// <returns>An <see cref="AiffInfo"/> struct containing file properties. IsValid will be false if parsing fails.</returns>
    public static AiffInfo GetProperties(string filePath)
    {
        // Starting with IsValid false lets every early return report an invalid file.
        AiffInfo info = new AiffInfo { IsValid = false };

        if (!File.Exists(filePath))
        {
            // A missing file throws instead of returning an invalid result; AiffAudioFile catches
            // this.
            throw new FileNotFoundException("File not found", filePath);
        }

        using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
        using (BinaryReader br = new BinaryReader(fs))
        {
            // 1. Check "FORM" header
            if (Encoding.ASCII.GetString(br.ReadBytes(4)) != "FORM")
            {
                return info;
            }

            // 2. Read file size (big-endian)
            br.ReadBytes(4); // Skip file size

            // 3. Check "AIFF" or "AIFC" type
            string type = Encoding.ASCII.GetString(br.ReadBytes(4));
            if (type != "AIFF" && type != "AIFC")
            {
                return info;
            }

            // 4. Read chunks
            while (fs.Position < fs.Length)
            {
                // ReadBytes returns a shorter array at the end of the stream, so a short result
                // ends the walk.
                byte[] chunkId = br.ReadBytes(4);
                if (chunkId.Length < 4)
                {
                    break;
                }

                string chunkName = Encoding.ASCII.GetString(chunkId);
                long chunkSize = ReadBigEndianInt32(br);

                if (chunkName == "COMM")
                {
                    // 5. Read COMM chunk
                    info.Channels = ReadBigEndianInt16(br);
                    // COMM fields come in fixed order: 2-byte channel count, 4-byte unsigned frame
                    // count, 2-byte sample size, then the 10-byte rate; any AIFC compression
                    // fields after the rate are not read.
                    info.TotalFrames = ReadBigEndianUInt32(br);
                    info.BitsPerSample = ReadBigEndianInt16(br);

                    // 6. Read 80-bit float sample rate (Apple extension)
                    byte[] sampleRateBytes = br.ReadBytes(10);
                    // For 44100 Hz the ten bytes begin 40 0E AC 44 and the rest are zero, which
                    // decodes to 44100.0.
                    info.SampleRate = ConvertFromIeeeExtended(sampleRateBytes);

                    // 7. Calculate duration and bitrate
                    if (info.SampleRate > 0)
                    {
                        // SampleRate is a double, so this is floating-point division: 441000
                        // frames at 44100 Hz gives 10 s.
                        double totalSeconds = info.TotalFrames / info.SampleRate;
                        info.Duration = TimeSpan.FromSeconds(totalSeconds);
                        // Example: 44100 × 2 channels × 16 bits / 1000 = 1411.2, cut to 1411.
                        info.BitRateKbps = (int)((info.SampleRate * info.Channels * info.BitsPerSample) / 1000.0);
                    }

                    // Set even when the rate decoded as 0; duration then stays zero, and
                    // AiffAudioFile treats that as invalid.
                    info.IsValid = true;
                    return info;
                }
                else
                {
                    // 8. Skip other chunks
                    long paddedSize = chunkSize + (chunkSize % 2); // AIFF chunks are word-aligned
                    // A chunk running past the end, or with a negative size, ends the walk with
                    // IsValid still false.
                    if (chunkSize < 0 || fs.Position + paddedSize > fs.Length)
                    {
                        break; // Avoid unhandled exception
                    }

                    fs.Seek(paddedSize, SeekOrigin.Current);
                }
            }
        }

        return info;
    }

    /// <summary>
    /// Reads a big-endian 16-bit signed integer.
    /// </summary>
    /// <param name="reader">Binary reader positioned at the start of the value.</param>
    /// <returns>The 16-bit integer value.</returns>
    private static short ReadBigEndianInt16(BinaryReader reader)
    {
        // If fewer than two bytes remain, ReadBytes returns a shorter array and BitConverter
        // throws.
        byte[] bytes = reader.ReadBytes(2);
        // Reversing puts big-endian bytes in the order BitConverter reads on a little-endian
        // machine: 01 02 becomes 02 01, read as 258.
        Array.Reverse(bytes);
        return BitConverter.ToInt16(bytes, 0);
    }

    /// <summary>
    /// Reads a big-endian 32-bit signed integer.
    /// </summary>
    /// <param name="reader">Binary reader positioned at the start of the value.</param>
    /// <returns>The 32-bit integer value.</returns>
    private static int ReadBigEndianInt32(BinaryReader reader)
    {
        byte[] bytes = reader.ReadBytes(4);
        Array.Reverse(bytes);
        return BitConverter.ToInt32(bytes, 0);
    }

    /// <summary>
    /// Reads a big-endian 32-bit unsigned integer.
    /// </summary>
    /// <param name="reader">Binary reader positioned at the start of the value.</param>
    /// <returns>The 32-bit unsigned integer value.</returns>
    private static uint ReadBigEndianUInt32(BinaryReader reader)
    {
        byte[] bytes = reader.ReadBytes(4);
        Array.Reverse(bytes);
        return BitConverter.ToUInt32(bytes, 0);
    }

    /// <summary>
    /// Converts an 80-bit IEEE 754 extended precision float (used in AIFF) to a double.
    /// </summary>
    /// <param name="bytes">A 10-byte array representing the 80-bit extended value.</param>
    /// <returns>The floating-point value as a double.</returns>
    private static double ConvertFromIeeeExtended(byte[] bytes)
    {
        // Any other length gives 0.0, which makes GetProperties skip duration and bitrate.
        if (bytes.Length != 10)
        {
            return 0.0;
        }

        // The top bit of the first byte is the sign; the other 15 bits of the first two bytes are
        // the biased exponent. For 40 0E that gives 0x400E = 16398 and a positive sign.
        int exponent = ((bytes[0] & 0x7F) << 8) | bytes[1];
        int sign = ((bytes[0] & 0x80) == 0) ? 1 : -1;
        ulong highMantissa = ((ulong)bytes[2] << 24) | ((ulong)bytes[3] << 16) | ((ulong)bytes[4] << 8) | bytes[5];
        ulong lowMantissa = ((ulong)bytes[6] << 24) | ((ulong)bytes[7] << 16) | ((ulong)bytes[8] << 8) | bytes[9];
        // All 64 mantissa bits, including the explicit leading integer bit, in one value: for
        // 44100 that is 0xAC44 followed by twelve zero hex digits.
        ulong mantissa = (highMantissa << 32) | lowMantissa;

        if (exponent == 0 && mantissa == 0)
        {
            return 0.0;
        }

        // 16383 removes the bias and 63 places the binary point after the top mantissa bit: 0xAC44
        // × 2^48 × 2^(16398 − 16383 − 63) = 0xAC44 = 44100.
        return (double)sign * mantissa * Math.Pow(2, exponent - 16383 - 63);
    }
}
