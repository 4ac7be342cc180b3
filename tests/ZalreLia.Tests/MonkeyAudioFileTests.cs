/*
 * MonkeyAudioFile on a Monkey's Audio file built here from the format's layout (version 3.99:
 * "MAC ", a 52-byte descriptor, a 24-byte header), placed after 10 bytes that stand for an ID3v2
 * tag. 2 frames of 73,728 and 6,272 blocks at 8 kHz make 80,000 samples, 10 s.
 */
using ZalreLia.AudioFormats.Monkey;

namespace ZalreLia.Tests;

public class MonkeyAudioFileTests
{
    private const int Id3V2Size = 10;
    private const int FileLength = Id3V2Size + 20000;

    /// <summary>
    /// 20,000 bytes of Monkey's Audio (header and zero audio bytes) after prefix bytes.
    /// </summary>
    internal static byte[] MonkeyBytes(int prefix)
    {
        var data = new byte[prefix + 20000];
        using var w = new BinaryWriter(new MemoryStream(data));
        w.Seek(prefix, SeekOrigin.Begin);
        w.Write("MAC "u8);
        w.Write((ushort)3990);   // version
        w.Write((ushort)0);      // padding
        w.Write(52u);            // descriptor bytes
        w.Write(24u);            // header bytes
        w.Seek(prefix + 52, SeekOrigin.Begin);
        w.Write((ushort)2000);   // compression level: normal
        w.Write((ushort)0);      // format flags
        w.Write(73728u);         // blocks per frame
        w.Write(6272u);          // final frame blocks
        w.Write(2u);             // total frames
        w.Write((ushort)16);     // bits per sample
        w.Write((ushort)1);      // channels
        w.Write(8000u);          // sample rate
        return data;
    }

    private static MemoryStream MonkeyStream() => new(MonkeyBytes(Id3V2Size));

    [Fact]
    public void LoadFromStream_ReadsTheHeaderAfterTheId3V2Tag()
    {
        using var stream = MonkeyStream();
        var ape = new MonkeyAudioFile();

        ape.LoadFromStream(stream, "test.ape", Id3V2Size);

        Assert.True(ape.Exists);
        Assert.Equal(8000, ape.SampleRate);
        Assert.Equal(1, ape.Channels);
        Assert.Equal(16, ape.BitsPerSample);
        Assert.Equal(10, ape.Duration);
        Assert.Equal(FileLength, ape.FileSize);
        // 20,000 bytes from the header on, over 10 s.
        Assert.Equal(16, ape.Bitrate);
    }

    [Fact]
    public void RecalculateBitrate_CountsOnlyTheBytesOutsideTheTags()
    {
        using var stream = MonkeyStream();
        var ape = new MonkeyAudioFile();
        ape.LoadFromStream(stream, "test.ape", Id3V2Size);

        ape.RecalculateBitrate(Id3V2Size, 1000, 128);

        // (20,010 - 10 - 1,000 - 128) * 8 / 10 s = 15,097.6 bit/s, truncated to 15 kbit/s.
        Assert.Equal(15, ape.Bitrate);
    }
}
