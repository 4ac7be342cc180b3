/*
 * Tests of the RIFF LIST/INFO tag of WAV files: loading through WaveAudioFile and WaveTag the way
 * IMAudioFile does, saving through WaveAudioFile.SaveTag the way the ID3v2-cache writer does, the
 * integer-tag clearing rule, the native-over-ID3v2 overlay and an "ID3 " chunk read through the
 * factory. The WAV files are built here from the RIFF layout: a mono 8-bit PCM "fmt " chunk, a
 * LIST/INFO chunk and a 16-byte "data" chunk.
 */
using System.Text;
using ZalreLia.Abstractions.Structs;
using ZalreLia.AudioFormats.Wave;
using ZalreLia.Factories;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.Wave;

namespace ZalreLia.Tests;

public sealed class WaveTagTests : IDisposable
{
    private static readonly byte[] AudioBytes = Enumerable.Range(0, 16).Select(i => (byte)(i * 7)).ToArray();
    private readonly List<string> _files = new();

    public void Dispose()
    {
        foreach (var file in _files)
        {
            File.Delete(file);
        }
    }

    internal static void WriteChunk(BinaryWriter w, string id, byte[] data)
    {
        w.Write(Encoding.ASCII.GetBytes(id));
        w.Write(data.Length);
        w.Write(data);
        if ((data.Length & 1) == 1)
        {
            w.Write((byte)0);
        }
    }

    /// <summary>
    /// RIFF/WAVE with fmt, LIST/INFO holding the given fields (NUL-terminated, padded) and data.
    /// </summary>
    private string MakeWav(params (string Id, string Text)[] info)
    {
        var list = new MemoryStream();
        using (var w = new BinaryWriter(list, Encoding.ASCII, true))
        {
            w.Write(Encoding.ASCII.GetBytes("INFO"));
            foreach (var (id, text) in info)
            {
                WriteChunk(w, id, Encoding.UTF8.GetBytes(text + "\0"));
            }
        }

        var body = new MemoryStream();
        using (var w = new BinaryWriter(body, Encoding.ASCII, true))
        {
            w.Write(Encoding.ASCII.GetBytes("WAVE"));
            // PCM, 1 channel, 8000 Hz, 8000 bytes/s, block align 1, 8 bits.
            WriteChunk(w, "fmt ", [1, 0, 1, 0, 0x40, 0x1F, 0, 0, 0x40, 0x1F, 0, 0, 1, 0, 8, 0]);
            WriteChunk(w, "LIST", list.ToArray());
            WriteChunk(w, "data", AudioBytes);
        }

        var file = Path.GetTempFileName();
        _files.Add(file);
        using (var fs = File.Create(file))
        using (var w = new BinaryWriter(fs))
        {
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write((int)body.Length);
            w.Write(body.ToArray());
        }

        return file;
    }

    /// <summary>
    /// Loads the parser and the tag in the order IMAudioFile.InternalLoadWaveFile uses.
    /// </summary>
    private static (WaveAudioFile Wave, WaveTag Tag) Load(string file, CustomFieldMapper mapper = null)
    {
        var wave = new WaveAudioFile();
        var tag = new WaveTag(null, mapper);
        using var stream = new FileStream(file, FileMode.Open, FileAccess.Read);
        wave.LoadFromStream(stream, file, 0);
        tag.ListSize = wave.ListSize;
        tag.SkipClearFields = false;
        tag.LoadFromStream(stream, file, SeekOrigin.Begin, (int)wave.ListPosition);
        return (wave, tag);
    }

    /// <summary>
    /// Walks the chunks by their sizes and pad bytes, so every chunk must start where the one
    /// before ends.
    /// </summary>
    internal static Dictionary<string, byte[]> Chunks(string file)
    {
        var bytes = File.ReadAllBytes(file);
        var chunks = new Dictionary<string, byte[]>();
        for (var pos = 12; pos < bytes.Length; pos += 8 + BitConverter.ToInt32(bytes, pos + 4) + (bytes[pos + 4] & 1))
        {
            chunks[Encoding.ASCII.GetString(bytes, pos, 4)] = bytes[(pos + 8)..(pos + 8 + BitConverter.ToInt32(bytes, pos + 4))];
        }

        return chunks;
    }

    [Fact]
    public void InfoChunk_LoadsFieldsTrackAndCustomFields()
    {
        var file = MakeWav(("IART", "Artist A"), ("INAM", "Song"), ("IPRD", "The Album"), ("ICMT", "Nice"),
            ("IGNR", "Jazz"), ("ITRK", "3/12"), ("HCF1", "Custom one"), ("MYCF", "Mapped two"));

        var (wave, tag) = Load(file, new CustomFieldMapper { CustomFieldMap2 = "MYCF" });

        Assert.True(wave.Exists);
        Assert.True(tag.Exists);
        Assert.Equal("Artist A", tag.Artist);
        Assert.Equal("Song", tag.Title);
        Assert.Equal("The Album", tag.Album);
        Assert.Equal("Nice", tag.Comment);
        Assert.Equal("Jazz", tag.Genre);
        Assert.Equal(3, tag.CurrentTrack);
        Assert.Equal(12, tag.TotalTracks);
        Assert.Equal("Custom one", tag.CustomTagField1);
        Assert.Equal("Mapped two", tag.CustomTagField2);
        Assert.Equal(8, tag.Frames.Count);
    }

    [Fact]
    public void SaveTag_RewritesListKeepsDataAndUnmappedFields()
    {
        var file = MakeWav(("IART", "Old"), ("ICMT", "Old comment"), ("IENG", "Engineer"));
        var (wave, loaded) = Load(file);
        var cache = Path.GetTempFileName();
        _files.Add(cache);
        File.WriteAllBytes(cache, Encoding.ASCII.GetBytes("ID3cache"));

        // As WriteWaveTagFromId3V2Cache: a new tag keeps the fields no getter maps, then receives
        // the new values.
        var tag = new WaveTag(null, null);
        tag.CopyNeededFields(loaded);
        tag.SetArtist("New Artist");
        tag.SetTitle("Odd");
        tag.SetTrack(new ImTrackNumber { Current = 7, Total = 9 });
        tag.SetCustomTagField3("C3");
        wave.SaveTag(file, tag, true, false, null, cache);

        var (rewave, reread) = Load(file);
        Assert.Equal(AudioBytes, Chunks(file)["data"]);
        Assert.Equal("New Artist", reread.Artist);
        Assert.Equal("Odd", reread.Title);
        Assert.Equal(7, reread.CurrentTrack);
        Assert.Equal(9, reread.TotalTracks);
        Assert.Equal("C3", reread.CustomTagField3);
        Assert.Equal("", reread.Comment);
        Assert.Contains(reread.Frames, f => f.Key == "IENG" && f.Value == "Engineer");
        // The chunk after the list is found only when the list's size matches the bytes written.
        Assert.Equal(tag.Size + 4, rewave.ListSize);
        Assert.True(rewave.Id3Position > 0);
    }

    [Fact]
    public void ClearWaveIntegerTags_RemovesNumbersOnly()
    {
        var file = MakeWav(("IART", "Kept"), ("TRKN", "5"), ("DISC", "1/2"), ("OBSC", "4"), ("IBPM", "120"),
            ("IRTD", "user=196"), ("RELT", "3"), ("QUAL", "2"));
        var (_, tag) = Load(file);
        Assert.Equal(196, tag.Rating);

        tag.ClearWaveIntegerTags();

        Assert.Equal("Kept", tag.Artist);
        Assert.Equal(-1, tag.CurrentTrack);
        Assert.Equal(-1, tag.CurrentCd);
        Assert.Equal(-1, tag.Obscure);
        Assert.Equal("", tag.Bpm);
        Assert.Equal(0, tag.Rating);
        Assert.Equal(0, (int)tag.ReleaseType);
        Assert.Equal(0, (int)tag.Quality);
        Assert.Single(tag.Frames);
    }

    [Fact]
    public void UpperCaseId3Chunk_IsReadThroughTheFactory()
    {
        // Many taggers name the chunk "ID3 ": here it holds an ID3v2.3 tag with one TIT2 frame,
        // after the audio of a WAV file long enough for the factory to load.
        byte[] id3 = [.. "ID3 "u8, 23, 0, 0, 0, .. "ID3"u8, 3, 0, 0, 0, 0, 0, 13, .. "TIT2"u8, 0, 0, 0, 3, 0, 0, 0, .. "Up"u8, 0];
        byte[] bytes = [.. LibraryJobTests.Wav(), .. id3];
        BitConverter.GetBytes(bytes.Length - 8).CopyTo(bytes, 4);
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
        _files.Add(file);
        File.WriteAllBytes(file, bytes);

        var audio = (IMAudioFile)new IMAudioFileFactory(new TestSettings(), new CustomFieldMapper(), null).Load(file);

        Assert.Equal("Up", audio.Title);
    }

    [Fact]
    public void OverlayNativeFields_NativeValuesWinOverCopiedOnes()
    {
        var file = MakeWav(("IART", "Native"), ("ITRK", "2"));
        var (_, tag) = Load(file);

        // As InternalLoadWaveFile with an embedded ID3v2 tag: snapshot, copy every field, overlay.
        var fields = tag.SnapshotFields();
        tag.SetArtist("From ID3");
        tag.SetTitle("Only in ID3");
        tag.SetTrack(new ImTrackNumber { Current = 8, Total = -1 });
        tag.OverlayNativeFields(fields);

        Assert.Equal("Native", tag.Artist);
        Assert.Equal("Only in ID3", tag.Title);
        Assert.Equal(2, tag.CurrentTrack);
    }
}
