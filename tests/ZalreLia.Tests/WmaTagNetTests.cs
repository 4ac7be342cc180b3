/*
 * WmaTagNet on a tiny WMA file (0.3 s of a mono 8 kHz sine, wmav2 at 24 kbit/s, title and artist
 * set; made once with ffmpeg).
 */
using ZalreLia.Helpers;
using ZalreLia.TagFormats.ID3v2;
using ZalreLia.TagFormats.Wma;

namespace ZalreLia.Tests;

public class WmaTagNetTests
{
    private static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);

    private static WmaTagNet Load(string path)
    {
        var wma = new WmaTagNet(null!);
        wma.LoadFromStream(null, path, SeekOrigin.Current, 0);
        return wma;
    }

    [Fact]
    public void LoadFromStream_ReadsTagAndAudioProperties()
    {
        var path = DataFile("wma-mono-8k.wma");

        var wma = Load(path);

        Assert.True(wma.Exists);
        Assert.Equal("Tiny Title", wma.Title);
        Assert.Equal("Tiny Artist", wma.Artist);
        Assert.Equal(8000, wma.SampleRate);
        Assert.Equal(1, wma.Channels);
        Assert.Equal(0, wma.Duration);
        Assert.Equal(24, wma.Bitrate);
        Assert.Equal(new FileInfo(path).Length, wma.FileSize);
    }

    [Fact]
    public void SaveTag_WritesTheId3V2CacheFields_AndAnEmptyCacheClears()
    {
        var path = Path.Combine(Path.GetTempPath(), $"wma-{Guid.NewGuid():N}.wma");
        File.Copy(DataFile("wma-mono-8k.wma"), path);
        try
        {
            var cache = new Id3V2Tag(new TestSettings(), new CustomFieldMapper());
            cache.SetTitle("New Title");
            cache.SetArtist("New Artist");
            cache.SetAlbum("New Album");

            Load(path).SaveTag(path, cache);

            var wma = Load(path);
            Assert.Equal("New Title", wma.Title);
            Assert.Equal("New Artist", wma.Artist);
            Assert.Equal("New Album", wma.Album);
            Assert.Equal(8000, wma.SampleRate);

            // An empty cache is how WMA tags are cleared.
            wma.SaveTag(path, new Id3V2Tag(new TestSettings(), new CustomFieldMapper()));

            wma = Load(path);
            Assert.Equal("", wma.Title);
            Assert.Equal("", wma.Album);
            Assert.Empty(wma.Frames);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
