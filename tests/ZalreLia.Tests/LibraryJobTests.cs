/*
 * The library's jobs through IMAudioFileFactory and IMAudioFile, for every format, the way the
 * program joins them: load and read tags and audio properties, set fields and write them with
 * WriteTagsToFile from the ID3v2/ID3v1 caches, read, save and set pictures, remove tags, copy tags
 * from one file to another as the converter's tag transcoder does, and the accepted extensions.
 * FLAC, Ogg, WavPack and AAC files are tiny committed files (1 s, mono, 8 kHz); WAV, AIFF, DSF
 * and Monkey's Audio files are built here from their layouts, and the MP3 a copy starts from by
 * lame.
 */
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

    private string Data(string name, string copyName = null)
    {
        var file = Path.Combine(_folder, copyName ?? name);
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

    /// <summary>
    /// FORM/AIFF: COMM (mono, 8000 frames, 8 bit, 8000 Hz as 80-bit float) and SSND; AIFC adds
    /// the compression type NONE and an empty name to COMM.
    /// </summary>
    internal static byte[] Aiff(bool aifc = false)
    {
        byte[] BigEndian(int v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];
        byte[] compression = aifc ? [.. "NONE"u8, 0, 0] : [];
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("FORM"u8);
        w.Write(BigEndian(4 + 26 + compression.Length + 16 + 8000));
        w.Write(aifc ? "AIFC"u8 : "AIFF"u8);
        w.Write("COMM"u8);
        w.Write(BigEndian(18 + compression.Length));
        w.Write([0, 1, .. BigEndian(8000), 0, 8, 0x40, 0x0B, 0xFA, 0, 0, 0, 0, 0, 0, 0, .. compression]);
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
        { "built.aifc", AudioFileTypes.Aiff, 8000, 1, "", true },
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
        "built.aifc" => Built(name, Aiff(true)),
        "built.dsf" => Built(name, Dsf()),
        "built.ape" => Built(name, MonkeyAudioFileTests.MonkeyBytes(0)),
        _ => Data(name)
    };

    private static ImPictureFrame Cover() => new() { Data = Png, MIMEType = "image/png", PictureType = ImPictureTypes.FrontCover, Description = "Zoë" };

    /// <summary>
    /// Loads the file with the factory, checks its type and audio properties, and returns it.
    /// </summary>
    private IMAudioFile LoadIntact(string file, AudioFileTypes type, int sampleRate, long duration)
    {
        var audio = Load(file);
        Assert.True(audio.IsValid);
        Assert.Equal(type, audio.ActiveFileType);
        Assert.Equal((sampleRate, duration), (audio.GetAudioProperties.SampleRate, audio.GetAudioProperties.Duration));
        Assert.Equal(File.GetLastWriteTime(file).ToFileTime(), audio.GetAudioProperties.Filetime);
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

        Write(source, file, "Zoë's Title", [Cover()]);

        // An APEv2 tag's size field counts the bytes from the end of its header to the end of its
        // footer, so a reader can seek back from the footer.
        var bytes = File.ReadAllBytes(file);
        var apeHeader = bytes.AsSpan().IndexOf("APETAGEX"u8);
        var apeFooter = bytes.AsSpan().LastIndexOf("APETAGEX"u8);
        if (apeHeader >= 0)
        {
            Assert.Equal(apeFooter - apeHeader, BitConverter.ToInt32(bytes, apeFooter + 12));
        }

        var written = LoadIntact(file, type, sampleRate, duration);
        Assert.Equal(("Zoë's Title", "New Artist", "New Album", 5), (written.Title, written.Artist, written.Album, written.CurrentTrack));
        var picture = Assert.Single(written.Pictures);
        Assert.Equal(Png, picture.Data);
        Assert.Equal(ImPictureTypes.FrontCover, picture.PictureType);
        Assert.Equal(Png, File.ReadAllBytes(picture.SaveToFile(Path.Combine(_folder, "cover"))));

        written.RemoveSpecificTags(file, AllTags);

        var cleared = LoadIntact(file, type, sampleRate, duration);
        Assert.Equal(removable ? string.Empty : "Zoë's Title", cleared.Title);
        Assert.Equal(removable ? 0 : 1, cleared.Pictures.Count);

        // Written again once the tags are gone: no tag now marks where the audio ends.
        Write(cleared, file, "Again", []);
        var again = LoadIntact(file, type, sampleRate, duration);
        Assert.Equal(("Again", "New Artist"), (again.Title, again.Artist));
        Assert.Empty(again.Pictures);
    }

    /// <summary>
    /// Copies the tags of source onto dest the way the converter's tag transcoder does: one
    /// instance loads the source, saves its ID3v2 and ID3v1 caches, loads dest and writes them.
    /// </summary>
    private void Transcode(string source, string dest)
    {
        var id32 = Path.Combine(_folder, "transcode.id32");
        var id31 = Path.Combine(_folder, "transcode.id31");
        var file = (IMAudioFile)_factory.Create();
        file.LoadFile(source, false);
        file.CopyActiveTagTypeToId3V2();
        file.SaveId3V2CacheAsFile(id32, false);
        file.SaveId3V1CacheAsFile(id31, true);
        file.LoadFile(dest, false);
        file.WriteTagsToFile(dest, id32, id31, string.Empty, false);
    }

    public static IEnumerable<object[]> CopyFormats => Formats.Select(row => row[..4]);

    [Theory]
    [MemberData(nameof(CopyFormats))]
    public void TagsCopiedFromMp3ToTheFormatAndBackArrive(string name, AudioFileTypes type, int sampleRate, long duration)
    {
        // The source comes from lame with a comment, which lame keeps in a COMM frame.
        var wav = Built("source.wav", Wav());
        var mp3 = Path.Combine(_folder, "source.mp3");
        System.Diagnostics.Process.Start("lame", ["--quiet", "-b", "32", "--id3v2-only", "--tc", "Lame comment", wav, mp3]).WaitForExit();
        Write(Load(mp3), mp3, "Copied Title", [Cover()]);
        var other = FileFor(name);
        var back = Data("mpeg-vbr-8k.mp3", "back.mp3");

        Transcode(mp3, other);
        Transcode(other, back);

        foreach (var file in new[] { other, back })
        {
            var copy = Load(file);
            Assert.Equal(("Copied Title", "New Artist", "New Album", 5, 9, "Lame comment"), (copy.Title, copy.Artist, copy.Album, copy.CurrentTrack, copy.TotalTracks, copy.Comment));
            Assert.Equal(Png, Assert.Single(copy.Pictures).Data);
        }

        LoadIntact(other, type, sampleRate, duration);
    }

    [Fact]
    public void EachFormatReadsItsOwnTagFirstAndFallsBackToId3V1()
    {
        // MP3: ID3v2 wins over ID3v1; a field empty in ID3v2 comes from ID3v1.
        var mp3 = Data("mpeg-cbr-8k.mp3");
        var id32 = Path.Combine(_folder, "cache.id32");
        var id31 = Path.Combine(_folder, "cache.id31");
        var source = Load(mp3);
        source.SetArtist("Id3v2 Artist");
        source.SaveId3V2CacheAsFile(id32, false);
        source.Id3V1Tag.SetTitle("Id3v1 Title");
        source.Id3V1Tag.SetArtist("Id3v1 Artist");
        source.SaveId3V1CacheAsFile(id31, false);
        source.WriteTagsToFile(mp3, id32, id31, string.Empty);
        var both = Load(mp3);
        Assert.Equal(("Id3v1 Title", "Id3v2 Artist"), (both.Title, both.Artist));

        // FLAC: the vorbis comment wins over an ID3v2 tag in front of the stream, which is
        // skipped to find the audio.
        var flac = Path.Combine(_folder, "id3.flac");
        File.WriteAllBytes(flac, [.. File.ReadAllBytes(id32), .. File.ReadAllBytes(Data("flac-mono-8k.flac"))]);
        var vorbis = Load(flac);
        Assert.Equal(AudioFileTypes.Flac, vorbis.ActiveFileType);
        Assert.Equal(1, vorbis.GetAudioProperties.Duration);
        Assert.Equal(("Tiny Title", "Tiny Artist"), (vorbis.Title, vorbis.Artist));
    }

    [Fact]
    public void TheSettingsAndFieldMapperReachTheApeTag()
    {
        var factory = new IMAudioFileFactory(new TestSettings { PadTrackNumbersWithZeros = true },
            new CustomFieldMapper { CustomFieldMap1 = "CATALOGUE NOTE" }, null);
        var wv = Data("wv-mono-8k.wv");
        var id32 = Path.Combine(_folder, "cache.id32");
        var source = (IMAudioFile)factory.Load(wv);
        source.CopyActiveTagTypeToId3V2();
        source.SetTrack(new ImTrackNumber { Current = 5, Total = 9 });
        source.SetCustomTagField1("A note");
        source.SaveId3V2CacheAsFile(id32, false);
        source.WriteTagsToFile(wv, id32, string.Empty, string.Empty);

        var frames = ((IMAudioFile)factory.Load(wv)).APEv2Tag.Frames;
        Assert.Equal("05/09", frames.Single(f => f.Key == "Track").Value);
        Assert.Equal("A note", frames.Single(f => f.Key == "CATALOGUE NOTE").Value);
    }

    [Fact]
    public void PlayCounterIsReadBigEndian()
    {
        // ID3v2.3 tag with one PCNT frame counting 5 plays, before the MPEG audio.
        byte[] tag = [.. "ID3"u8, 3, 0, 0, 0, 0, 0, 14, .. "PCNT"u8, 0, 0, 0, 4, 0, 0, 0, 0, 0, 5];
        var mp3 = Built("counted.mp3", [.. tag, .. File.ReadAllBytes(Data("mpeg-cbr-8k.mp3"))]);
        Assert.Equal(5, Load(mp3).PlayCounter);
    }

    [Theory]
    [InlineData(".mp3", AudioFileTypes.Unknown, true)]
    [InlineData(".flac", AudioFileTypes.Unknown, true)]
    [InlineData(".wav", AudioFileTypes.Unknown, true)]
    [InlineData(".aiff", AudioFileTypes.Unknown, true)]
    [InlineData(".dsf", AudioFileTypes.Unknown, true)]
    [InlineData(".m4a", AudioFileTypes.Unknown, true)]
    [InlineData(".aac", AudioFileTypes.Unknown, true)]
    [InlineData(".wv", AudioFileTypes.Unknown, true)]
    [InlineData(".mpc", AudioFileTypes.Unknown, true)]
    [InlineData(".ape", AudioFileTypes.Unknown, true)]
    [InlineData(".txt", AudioFileTypes.Unknown, true)]
    [InlineData(".ogg", AudioFileTypes.Ogg, false)]
    [InlineData(".wma", AudioFileTypes.Wma, false)]
    public void AFileThatIsNotItsFormatLoadsAsUnknownOrInvalid(string extension, AudioFileTypes type, bool valid)
    {
        var file = Built("noise" + extension, Audio(4096));
        var audio = (IMAudioFile)_factory.Create();
        Assert.True(audio.LoadFile(file));
        Assert.Equal((type, valid, string.Empty), (audio.ActiveFileType, audio.IsValid, audio.Title));
    }

    [Fact]
    public void AMissingOrTooSmallFileIsNotLoaded()
    {
        var audio = (IMAudioFile)_factory.Create();
        Assert.False(audio.LoadFile(Path.Combine(_folder, "missing.mp3")));
        Assert.False(audio.LoadFile(Built("short.mp3", File.ReadAllBytes(Data("mpeg-cbr-8k.mp3"))[..2000])));
        Assert.False(audio.IsValid);
    }

    private sealed class Platform(HostPlatforms host, bool dsf) : IPlatformProvider
    {
        public HostPlatforms GetHostPlatform => host;
        public bool SupportsDsf => dsf;
    }

    [Fact]
    public void SupportedFileExtensionsAcceptWhatTheLibraryLoads()
    {
        // The converter reports its own host and DSF support: no WMA, and no DSF in the filter.
        var converter = new SupportedFileExtensions(new Platform(HostPlatforms.HeliumAudioConverter, true));
        Assert.True(converter.IsValidAudioFile("a/B.FLAC"));
        Assert.True(converter.IsValidAudioFile("b.dsf"));
        Assert.False(converter.IsValidAudioFile("c.wma"));
        Assert.False(converter.IsValidAudioFile("d.txt"));
        Assert.False(converter.IsValidAudioFile("noextension"));
        Assert.DoesNotContain("*.wma", converter.AudioFileFilterOpenDialog);
        Assert.DoesNotContain("*.dsf", converter.AudioFileFilterOpenDialog);

        var windows = new SupportedFileExtensions(new Platform(HostPlatforms.Windows, true));
        Assert.True(windows.IsValidAudioFile("c.wma"));
        Assert.Contains("*.wma", windows.AudioFileFilterOpenDialog);
        Assert.Contains("*.dsf", windows.AudioFileFilterOpenDialog);
        Assert.DoesNotContain("*.dsf", new SupportedFileExtensions(new Platform(HostPlatforms.Windows, false)).AudioFileFilterOpenDialog);

        // Every accepted extension routes to a loader.
        Assert.All(windows.AllAudioFilesFilterList,
            e => Assert.NotEqual(AudioFileTypes.Unknown, ValviDexHelpers.ActiveFileTypeFromFilename("a" + e)));
    }
}
