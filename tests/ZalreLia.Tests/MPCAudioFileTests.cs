/*
 * MPCAudioFile on a tiny Musepack SV8 file (1.5 s of a mono 32 kHz sine, made once with mpcenc).
 */
using ZalreLia.AudioFormats.MPC;

namespace ZalreLia.Tests;

public class MPCAudioFileTests
{
    private static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);

    [Fact]
    public void LoadFromStream_ReadsTheStreamHeader()
    {
        var path = DataFile("mpc-sv8-mono-32k.mpc");
        using var stream = File.OpenRead(path);
        var mpc = new MPCAudioFile();

        mpc.LoadFromStream(stream, path, 0);

        Assert.True(mpc.Exists);
        Assert.Equal(32000, mpc.SampleRate);
        Assert.Equal(1, mpc.Channels);
        Assert.Equal(1, mpc.Duration);
        Assert.Equal(4011, mpc.FileSize);
        Assert.Equal("8", mpc.Version);
        // 4,011 bytes over 48,000 samples at 32 kHz (1.5 s): 21.39 kbit/s.
        Assert.Equal(21, mpc.Bitrate);
    }

    [Fact]
    public void LoadFromStream_OtherFormat_DoesNotExist()
    {
        var path = DataFile("wma-mono-8k.wma");
        using var stream = File.OpenRead(path);
        var mpc = new MPCAudioFile();

        mpc.LoadFromStream(stream, path, 0);

        Assert.False(mpc.Exists);
    }
}
