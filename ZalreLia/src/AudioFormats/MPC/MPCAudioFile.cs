/*
 * Reads the audio properties of a Musepack file from its stream header, which starts right after
 * any leading ID3v2 tag: "MP+" for stream version 7, "MPCK" followed by a stream header packet
 * ("SH") for version 8. Once the caller knows the sizes of the ID3v2, APEv2 and ID3v1 tags,
 * RecalculateBitrate replaces the bitrate with one taken from the audio bytes alone.
 */
using System.Buffers.Binary;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.AudioFormats.MPC;

/// <summary>
/// Musepack audio file (SV7 and SV8).
/// </summary>
public class MPCAudioFile : IAudioFile
{
    /// <summary>
    /// Samples per channel in one SV7 frame.
    /// </summary>
    private const int SV7_FRAME_SAMPLES = 1152;

    /// <summary>
    /// Indexed by the sample frequency field (2 bits in SV7; 3 bits in SV8, of which only 0-3 are
    /// defined).
    /// </summary>
    private static readonly int[] SampleRates = [44100, 48000, 37800, 32000];

    /// <summary>
    /// Exact length of the audio in seconds; Duration keeps only the whole seconds.
    /// </summary>
    private double _seconds;

    public string Version { get; private set; } = string.Empty;
    /// <summary>
    /// Musepack always codes with a variable bitrate.
    /// </summary>
    public bool IsVbr => true;
    public byte Channels { get; private set; }
    public bool Exists { get; set; }
    public int BitsPerSample { get; private set; }
    /// <summary>
    /// Length of the whole file, tags included.
    /// </summary>
    public long FileSize { get; private set; }
    public int Bitrate { get; private set; }
    public long Duration { get; private set; }
    public int SampleRate { get; private set; }
    public string ProfileName { get; private set; } = string.Empty;
    public long Filetime { get; private set; }
    public string Filetype { get; private set; } = string.Empty;
    public string Filename { get; private set; } = string.Empty;
    public bool IsValid { get; private set; }

    /// <summary>
    /// Reads the stream header at offset, the size of the leading ID3v2 tag. Without a Musepack
    /// header there, Exists and IsValid stay false. Until RecalculateBitrate runs, the bitrate
    /// counts every byte from offset to the end of the file.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, int offset = 0)
    {
        Exists = false;
        IsValid = false;
        stream.Position = offset;
        var data = new byte[64];
        var read = stream.Read(data, 0, data.Length);
        if (read < 32)
        {
            return;
        }

        long samples;
        if (data.AsSpan(0, 3).SequenceEqual("MP+"u8) && (data[3] & 0x0f) == 7)
        {
            // SV7: frame count, then flags with the sample frequency in bits 16-17; the word at
            // 20 holds the true-gapless bit (31) and the samples of the last frame (bits 20-30).
            var frames = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(4));
            var flags = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(8));
            var gapless = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(20));
            SampleRate = SampleRates[(flags >> 16) & 0x03];
            Channels = 2;
            samples = (gapless >> 31) == 1 && frames > 0
                ? (frames - 1) * (long)SV7_FRAME_SAMPLES + ((gapless >> 20) & 0x7ff)
                : frames * (long)SV7_FRAME_SAMPLES;
            Version = "7";
        }
        else if (data.AsSpan(0, 4).SequenceEqual("MPCK"u8) && data[4] == 'S' && data[5] == 'H')
        {
            // SV8: the stream header packet comes first: key "SH", packet size, CRC (4 bytes),
            // version, sample count, leading silence, then sample frequency (3 bits) with the
            // band count, and channels - 1 (4 bits) with the stereo and frame flags.
            var pos = 6;
            ReadVarInt(data, ref pos);
            pos += 4;
            Version = data[pos++].ToString();
            samples = ReadVarInt(data, ref pos) - ReadVarInt(data, ref pos);
            SampleRate = SampleRates[(data[pos++] >> 5) & 0x03];
            Channels = (byte)((data[pos] >> 4) + 1);
        }
        else
        {
            return;
        }

        _seconds = (double)samples / SampleRate;
        Duration = (long)_seconds;
        FileSize = stream.Length;
        Bitrate = 0;
        RecalculateBitrate(offset, 0, 0);
        ProfileName = "Musepack SV" + Version;
        Filetype = ProfileName;
        Filetime = File.GetLastWriteTime(filename).ToFileTime();
        Filename = filename;
        IsValid = true;
        Exists = true;
    }

    /// <summary>
    /// An SV8 number: 7 bits per byte, most significant first, while the top bit is set.
    /// </summary>
    private static long ReadVarInt(byte[] data, ref int pos)
    {
        long value = 0;
        byte b;
        do
        {
            b = data[pos++];
            value = (value << 7) | (b & 0x7fL);
        } while ((b & 0x80) != 0);

        return value;
    }

    /// <summary>
    /// Bitrate in kbit/s of the file without its tags, over the exact duration: a 1,000,000 byte
    /// file with 10,000 tag bytes and 60.5 s of audio gives 990,000 * 8 / 60.5 / 1000 = 130.9,
    /// stored as 130. A zero duration keeps the bitrate.
    /// </summary>
    public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
    {
        if (_seconds > 0)
        {
            Bitrate = (int)((FileSize - id3V2Size - apeSize - id3V1Size) * 8 / _seconds / 1000);
        }
    }
}
