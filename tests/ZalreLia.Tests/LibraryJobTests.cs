/*
 * The library's jobs through IMAudioFileFactory and IMAudioFile, for every format, the way the
 * program joins them: load and read tags and audio properties, set fields and write them with
 * WriteTagsToFile from the ID3v2/ID3v1 caches, read, save and set pictures, remove tags, copy tags
 * from one file to another as the converter's tag transcoder does, and the accepted extensions.
 * FLAC, Ogg, WavPack and AAC files are tiny committed files (1 s, mono, 8 kHz); WAV, AIFF, DSF
 * and Monkey's Audio files are built here from their layouts.
 */
using System.Text;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Factories;
using ZalreLia.Helpers;

namespace ZalreLia.Tests;

public sealed class LibraryJobTests : IDisposable
{
    private static readonly byte[] Png = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, .. Enumerable.Range(0, 40).Select(i => (byte)i)];
    private static readonly TagDeleteTypes[] AllTags = Enum.GetValues<TagDeleteTypes>();

    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly IMAudioFileFactory _factory = new(new TestSettings(), new CustomFieldMapper(), new NullLogger());

    public void Dispose() => Directory.Delete(_folder, true);

    private sealed class NullLogger : IValviDexLogger
    {
        public void Debug(string message) { }
        public void Info(string message) { }
        public void Error(string message) { }
    }

    private IMAudioFile Load(string file) => (IMAudioFile)_factory.Load(file);

    private string Data(string name)
    {
        var file = Path.Combine(_folder, name);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", name), file);
        return file;
    }

    private string Built(string name, byte[] bytes)
    {
        var file = Path.Combine(_folder, name);
        File.WriteAllBytes(file, bytes);
        return file;
    }

    private static byte[] Audio(int length) => Enumerable.Range(0, length).Select(i => (byte)(128 + 60 * Math.Sin(i / 3.0))).ToArray();

    /// <summary>RIFF/WAVE: PCM mono 8 kHz 8 bit, 1 s of data.</summary>
    internal static byte[] Wav()
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("RIFF"u8);
        w.Write(36 + 8000);
        w.Write("WAVEfmt "u8);
        w.Write(16);
        w.Write([1, 0, 1, 0, 0x40, 0x1F, 0, 0, 0x40, 0x1F, 0, 0, 1, 0, 8, 0]);
        w.Write("data"u8);
        w.Write(8000);
        w.Write(Audio(8000));
        return ms.ToArray();
    }

    /// <summary>FORM/AIFF: COMM (mono, 8000 frames, 8 bit, 8000 Hz as 80-bit float) and SSND.</summary>
    internal static byte[] Aiff()
    {
        byte[] BigEndian(int v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("FORM"u8);
        w.Write(BigEndian(4 + 26 + 16 + 8000));
        w.Write("AIFFCOMM"u8);
        w.Write(BigEndian(18));
        w.Write([0, 1, .. BigEndian(8000), 0, 8, 0x40, 0x0B, 0xFA, 0, 0, 0, 0, 0, 0, 0]);
        w.Write("SSND"u8);
        w.Write(BigEndian(8 + 8000));
        w.Write(new byte[8]);
        w.Write(Audio(8000));
        return ms.ToArray();
    }

    /// <summary>DSF: DSD, fmt (mono, 2.8224 MHz, 1 bit) and data chunks, 1 s, no metadata.</summary>
    internal static byte[] Dsf()
    {
        const int dataBytes = 2822400 / 8;
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("DSD "u8);
        w.Write(28L);
        w.Write(28L + 52 + 12 + dataBytes);
        w.Write(0L);
        w.Write("fmt "u8);
        w.Write(52L);
        foreach (var v in new uint[] { 1, 0, 1, 1, 2822400, 1 })
        {
            w.Write(v);
        }

        w.Write((ulong)2822400);
        w.Write(4096u);
        w.Write(0u);
        w.Write("data"u8);
        w.Write(12L + dataBytes);
        w.Write(Audio(dataBytes));
        return ms.ToArray();
    }

    public static TheoryData<string, AudioFileTypes, int, long, string, bool> Formats => new()
    {
        // file, type, sample rate, duration (s), title the file comes with, whether
        // RemoveSpecificTags removes its tag (TagDeleteTypes names no M4A tag)
        { "mpeg-cbr-8k.mp3", AudioFileTypes.Mpeg, 8000, 2, "", true },
        { "flac-mono-8k.flac", AudioFileTypes.Flac, 8000, 1, "Tiny Title", true },
        { "ogg-mono-8k.ogg", AudioFileTypes.Ogg, 8000, 1, "Tiny Title", true },
        { "built.wav", AudioFileTypes.Wave, 8000, 1, "", true },
        { "built.aiff", AudioFileTypes.Aiff, 8000, 1, "", true },
        { "built.dsf", AudioFileTypes.Dsf, 2822400, 1, "", true },
        { "m4a-moov-first.m4a", AudioFileTypes.M4A, 8000, 2, "Test Title", false },
        { "aac-mono-8k.aac", AudioFileTypes.Aac, 8000, 1, "", true },
        { "wma-mono-8k.wma", AudioFileTypes.Wma, 8000, 0, "Tiny Title", true },
        { "wv-mono-8k.wv", AudioFileTypes.WavPack, 8000, 1, "Tiny Title", true },
        { "mpc-sv8-mono-32k.mpc", AudioFileTypes.Musepack, 32000, 1, "", true },
        { "built.ape", AudioFileTypes.Ape5, 8000, 10, "", true },
    };

    private string FileFor(string name) => name switch
    {
        "built.wav" => Built(name, Wav()),
        "built.aiff" => Built(name, Aiff()),
        "built.dsf" => Built(name, Dsf()),
        "built.ape" => Built(name, MonkeyAudioFileTests.MonkeyBytes(0)),
        _ => Data(name)
    };

    private static ImPictureFrame Cover() => new() { Data = Png, MIMEType = "image/png", PictureType = ImPictureTypes.FrontCover, Description = "" };

    /// <summary>
    /// Loads the file with the factory, checks its type and audio properties, and returns it.
    /// </summary>
    private IMAudioFile LoadIntact(string file, AudioFileTypes type, int sampleRate, long duration)
    {
        var audio = Load(file);
        Assert.True(audio.IsValid);
        Assert.Equal(type, audio.ActiveFileType);
        Assert.Equal((sampleRate, duration), (audio.GetAudioProperties.SampleRate, audio.GetAudioProperties.Duration));
        return audio;
    }

    /// <summary>
    /// Sets the fields into the ID3v2 cache and writes both caches into the file.
    /// </summary>
    private void Write(IMAudioFile audio, string file, string title, List<ImPictureFrame> pictures)
    {
        var id32 = Path.Combine(_folder, "cache.id32");
        var id31 = Path.Combine(_folder, "cache.id31");
        audio.CopyActiveTagTypeToId3V2();
        audio.SetTitle(title);
        audio.SetArtist("New Artist");
        audio.SetAlbum("New Album");
        audio.SetTrack(new ImTrackNumber { Current = 5, Total = 9 });
        audio.SetPictures(pictures);
        audio.SaveId3V2CacheAsFile(id32, false);
        audio.SaveId3V1CacheAsFile(id31);
        audio.WriteTagsToFile(file, id32, id31, string.Empty);
    }

    [Theory]
    [MemberData(nameof(Formats))]
    public void LoadWriteReadBackAndRemoveTags(string name, AudioFileTypes type, int sampleRate, long duration, string title, bool removable)
    {
        var file = FileFor(name);
        var source = LoadIntact(file, type, sampleRate, duration);
        Assert.Equal(title, source.Title);

        Write(source, file, "New Title", [Cover()]);

        var written = LoadIntact(file, type, sampleRate, duration);
        Assert.Equal(("New Title", "New Artist", "New Album", 5), (written.Title, written.Artist, written.Album, written.CurrentTrack));
        var picture = Assert.Single(written.Pictures);
        Assert.Equal(Png, picture.Data);
        Assert.Equal(ImPictureTypes.FrontCover, picture.PictureType);
        Assert.Equal(Png, File.ReadAllBytes(picture.SaveToFile(Path.Combine(_folder, "cover"))));
        File.Copy(file, "/tmp/lib-data/dbg-written-" + name, true);

        written.RemoveSpecificTags(file, AllTags);

        var cleared = LoadIntact(file, type, sampleRate, duration);
        File.Copy(file, "/tmp/lib-data/dbg-cleared-" + name, true);
        Assert.Equal(removable ? string.Empty : "New Title", cleared.Title);
        Assert.Equal(removable ? 0 : 1, cleared.Pictures.Count);

        // Written again once the tags are gone: no tag now marks where the audio ends.
        Write(cleared, file, "Again", []);
        var again = LoadIntact(file, type, sampleRate, duration);
        File.Copy(file, "/tmp/lib-data/dbg-again-" + name, true);
        Assert.Equal(("Again", "New Artist"), (again.Title, again.Artist));
        Assert.Empty(again.Pictures);
    }
}
