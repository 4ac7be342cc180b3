/*
 * MPCAudioFile on an SV7 header built here (no SV7 encoder is at hand); the SV8 file of the test
 * data is loaded in LibraryJobTests.
 */
using System.Buffers.Binary;
using ZalreLia.AudioFormats.MPC;

namespace ZalreLia.Tests;

public class MPCAudioFileTests
{
    /// <summary>
    /// An SV7 header built from the format's layout after 10 bytes that stand for an ID3v2 tag:
    /// 84 frames at 48 kHz, true gapless with 100 samples in the last frame, so
    /// 83 * 1152 + 100 = 95,716 samples (1.994 s; 84 whole frames would make 2.016 s).
    /// </summary>
    [Fact]
    public void LoadFromStream_ReadsAnSv7Header()
    {
        var data = new byte[10 + 4000];
        var header = data.AsSpan(10);
        "MP+"u8.CopyTo(header);
        header[3] = 0x17;
        BinaryPrimitives.WriteUInt32LittleEndian(header[4..], 84);
        BinaryPrimitives.WriteUInt32LittleEndian(header[8..], 1u << 16);
        BinaryPrimitives.WriteUInt32LittleEndian(header[20..], (1u << 31) | (100u << 20));
        var mpc = new MPCAudioFile();

        mpc.LoadFromStream(new MemoryStream(data), "test.mpc", 10);

        Assert.True(mpc.Exists);
        Assert.Equal("7", mpc.Version);
        Assert.Equal(48000, mpc.SampleRate);
        Assert.Equal(2, mpc.Channels);
        Assert.Equal(1, mpc.Duration);
        // The 4,000 bytes from the header on over 1.994 s.
        Assert.Equal(16, mpc.Bitrate);
    }
}
