/*
 * Reads the audio properties of a raw ADTS AAC stream from its first usable frame header.
 * LoadFromStream moves the stream to offset and calls TryFindAdtsFrame, which reads one buffer and
 * scans it for a header whose fields fit the two lookup tables. Duration is then estimated from
 * the bytes after offset and that single frame's bitrate, so it can be far off when frame sizes
 * vary.
 */
using System;
using System.IO;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.AudioFormats.AAC;

/// <summary>
/// Managed AAC (ADTS) parser. Scans for the first ADTS sync word (0xFFF) within the
/// first 16 KiB of the stream, parses the 7-byte header, and extracts sample
/// rate, channel count, and an approximate bitrate (frame_length × 8 ×
/// sample_rate / samples_per_frame, since ADTS is always frame-based VBR).
///
/// Bit depth (BitsPerSample) is reported as 0 for ADTS streams.
/// </summary>
public class AACAudioFileNet : IAudioFile
{
    private const int MaxScanBytes = 16 * 1024; // ADTS sync appears near the start; no need to scan the whole file

    public string Version { get; private set; } = string.Empty;
    public bool IsVbr { get; private set; } = true;
    public byte Channels { get; private set; }
    public bool Exists { get; set; }
    public int BitsPerSample { get; private set; }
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
    /// Indexed by a 4-bit field; the 13 entries cover indices 0 to 12, and 13 to 15 are rejected in
    /// the scan.
    /// </summary>
    private static readonly int[] SampleRates =
    [
        96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050,
        16000, 12000, 11025, 8000, 7350
    ];

    // ISO 14496-3 channel_configuration → channel count.
    private static readonly int[] ChannelConfigs = [0, 1, 2, 3, 4, 5, 6, 8];

    /// <summary>
    /// Only IOException is caught; others, such as NotSupportedException when setting Position on a
    /// stream that can't seek, reach the caller. Filename is set only when a header is found.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, int offset = 0)
    {
        try
        {
            stream.Position = offset;
            if (!TryFindAdtsFrame(stream, out int sampleRate, out int channelCount, out long bitrateBps, out int frameLength))
            {
                IsValid = false;
                return;
            }

            // Example: 1,000,000 bytes at 128000 bit/s gives 62.5 s, stored as 62.
            long remaining = stream.Length - offset;
            TimeSpan duration = bitrateBps > 0
                ? TimeSpan.FromSeconds(remaining * 8.0 / bitrateBps)
                : TimeSpan.Zero;

            Version = string.Empty;    // managed ADTS parser does not expose an MPEG-4 version tag
            IsVbr = true;              // ADTS AAC is always frame-based VBR by definition
            Channels = (byte)channelCount;
            Exists = true;
            FileSize = stream.Length;
            Filetime = File.GetLastWriteTime(filename).ToFileTime();
            BitsPerSample = 0;          // n/a for ADTS containers (see class doc)
            // Rounded down to whole kbit/s: 126787 bit/s becomes 126.
            Bitrate = (int)(bitrateBps / 1000);
            Duration = (long)duration.TotalSeconds;
            SampleRate = sampleRate;
            ProfileName = "ADTS AAC";
            Filename = filename;
            Filetype = "ADTS AAC";
            IsValid = true;
        }
        catch (IOException)
        {
            IsValid = false;
        }
    }

    private static bool TryFindAdtsFrame(Stream stream, out int sampleRate, out int channelCount, out long bitrateBps, out int frameLength)
    {
        sampleRate = 0;
        channelCount = 0;
        bitrateBps = 0;
        frameLength = 0;

        // Seven bytes beyond MaxScanBytes are read so that a header starting at the last scanned
        // position is still complete; a stream with fewer than seven bytes left fails at once.
        int toRead = (int)Math.Min(stream.Length - stream.Position, MaxScanBytes + 7);
        if (toRead < 7) return false;

        byte[] buf = new byte[toRead];
        // Read may return fewer bytes than asked for, so the scan is bounded by read, not toRead.
        int read = stream.Read(buf, 0, toRead);
        if (read < 7) return false;

        // Stopping at read − 7 keeps every index up to i + 6 inside the data read.
        for (int i = 0; i <= read - 7; i++)
        {
            // Requires twelve set bits: a 0xFF byte and a next byte whose top four bits are all 1.
            if (buf[i] != 0xFF || (buf[i + 1] & 0xF0) != 0xF0)
            {
                continue;
            }

            // Bits 2 to 5 of the third byte: 0x50 gives (0x50 >> 2) & 0x0F = 4, which selects
            // 44100.
            int sampleRateIndex = (buf[i + 2] >> 2) & 0x0F;
            int channelHi = buf[i + 2] & 0x01;
            int channelLo = (buf[i + 3] >> 6) & 0x03;
            // The 3-bit channel configuration spans two bytes: low bit of byte 3 is 0 and byte 4
            // is 0x80 gives 2, which maps to 2 channels; configuration 7 maps to 8.
            int channelConfig = (channelHi << 2) | channelLo;
            // 13-bit frame length from the low 2 bits of byte 4, all of byte 5 and the top 3 bits
            // of byte 6: 0, 0x2E and 0 give 46 × 8 = 368 bytes.
            int frameLen = ((buf[i + 3] & 0x03) << 11)
                         | (buf[i + 4] << 3)
                         | ((buf[i + 5] >> 5) & 0x07);
            int rawFramesMinus1 = buf[i + 6] & 0x03;

            if (sampleRateIndex >= SampleRates.Length) continue;
            if (channelConfig >= ChannelConfigs.Length) continue;
            // The length counts the 7-byte header itself, so anything shorter is taken as a false
            // sync and the scan moves on.
            if (frameLen < 7) continue;

            int samplesPerFrame = (rawFramesMinus1 + 1) * 1024;
            int rate = SampleRates[sampleRateIndex];
            int channels = ChannelConfigs[channelConfig];
            // Integer maths on a long: 368 × 8 × 44100 / 1024 = 126787.5, stored as 126787 bit/s.
            long bitrate = rate > 0 ? (long)frameLen * 8 * rate / samplesPerFrame : 0;

            sampleRate = rate;
            channelCount = channels;
            bitrateBps = bitrate;
            frameLength = frameLen;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Does nothing, so tag sizes never change the reported bitrate or duration.
    /// </summary>
    public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
    {
    }
}
