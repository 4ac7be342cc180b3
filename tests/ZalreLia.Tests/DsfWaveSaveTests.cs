/*
 * Tag saving of DSF (the metadata chunk is the ID3v2 tag itself, pointed at from the DSD header)
 * and of WAV through WaveAudioFile.SaveTagOld and SaveTag, on files built from their layouts.
 */
using ZalreLia.AudioFormats.DSF;
using ZalreLia.AudioFormats.Wave;
using ZalreLia.TagFormats.Wave;

namespace ZalreLia.Tests;

public sealed class DsfWaveSaveTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void DsfSaveTags_SecondSmallerTagReplacesFirstAtThePointer()
    {
        var file = Path.Combine(_folder, "a.dsf");
        var dsf = LibraryJobTests.Dsf();
        File.WriteAllBytes(file, dsf);
        var cache = Path.Combine(_folder, "cache");
        byte[] small = [.. "ID3"u8, 4, 0, 0, 0, 0, 0, 1, 0];

        File.WriteAllBytes(cache, [.. "ID3"u8, 4, 0, 0, 0, 0, 0, 100, .. new byte[100]]);
        DsfAudioFile.SaveTags(file, cache);
        File.WriteAllBytes(cache, small);
        DsfAudioFile.SaveTags(file, cache);

        var bytes = File.ReadAllBytes(file);
        Assert.Equal(dsf.Length, BitConverter.ToInt64(bytes, 20));
        Assert.Equal(bytes.Length, BitConverter.ToInt64(bytes, 12));
        Assert.Equal([.. dsf[28..], .. small], bytes[28..]);
    }

    /// <summary>
    /// RIFF/WAVE: fmt, an odd 3-byte "junk" chunk with its pad byte, an optional LIST/INFO with
    /// IART, and data.
    /// </summary>
    private string MakeWav(bool withList)
    {
        var body = new MemoryStream();
        var w = new BinaryWriter(body);
        w.Write("WAVE"u8);
        WaveTagTests.WriteChunk(w, "fmt ", [1, 0, 1, 0, 0x40, 0x1F, 0, 0, 0x40, 0x1F, 0, 0, 1, 0, 8, 0]);
        WaveTagTests.WriteChunk(w, "junk", [1, 2, 3]);
        if (withList)
        {
            WaveTagTests.WriteChunk(w, "LIST", [.. "INFOIART"u8, 4, 0, 0, 0, .. "Old\0"u8]);
        }

        WaveTagTests.WriteChunk(w, "data", [9, 8, 7, 6, 5, 4]);
        var file = Path.Combine(_folder, "a.wav");
        File.WriteAllBytes(file, [.. "RIFF"u8, .. BitConverter.GetBytes((int)body.Length), .. body.ToArray()]);
        return file;
    }

    [Fact]
    public void DeleteWaveTagOld_KeepsChunksAfterAnOddChunk()
    {
        var file = MakeWav(true);

        new WaveAudioFile().DeleteWaveTagOld(file);

        var chunks = WaveTagTests.Chunks(file);
        Assert.Equal([9, 8, 7, 6, 5, 4], chunks["data"]);
        Assert.Equal([1, 2, 3], chunks["junk"]);
        Assert.False(chunks.ContainsKey("LIST"));
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void WaveSave_KeepsChunksListSizeAndWriteTime(bool old, bool withList)
    {
        var file = MakeWav(withList);
        // A write time later than now: where no creation time is stored, the creation time reads
        // as the older status-change time, so copying it alone does not keep this write time.
        var time = new DateTime(2100, 2, 3, 4, 5, 6);
        File.SetLastWriteTime(file, time);
        var tag = new WaveTag(null, null);
        tag.SetArtist("New Artist");
        var cache = Path.Combine(_folder, "cache");
        File.WriteAllBytes(cache, "ID3cache"u8.ToArray());

        if (old)
        {
            new WaveAudioFile().SaveTagOld(file, tag, false, false, null);
        }
        else
        {
            new WaveAudioFile().SaveTag(file, tag, false, false, null, cache);
        }

        Assert.Equal(time, File.GetLastWriteTime(file));
        var chunks = WaveTagTests.Chunks(file);
        Assert.Equal([9, 8, 7, 6, 5, 4], chunks["data"]);
        Assert.Equal(tag.Size + 4, chunks["LIST"].Length);
        Assert.Equal(old, chunks.ContainsKey("junk"));
    }
}
