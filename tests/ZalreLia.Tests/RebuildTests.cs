/*
 * Tag writes and removals that rebuild or patch a file through IMAudioFile and ImGeneralHelper:
 * MP3 trailing tags (APEv2, Lyrics3, ID3v1) after a write, a second load on the same instance,
 * an instance made without settings, a tag removal that cannot open the file, and WMA tag removal.
 */
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.APEv2;
using ZalreLia.TagFormats.Lyrics3;

namespace ZalreLia.Tests;

public sealed class RebuildTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    private static byte[] Mp3 => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "mpeg-cbr-8k.mp3"));

    private static byte[] Id3V1 => [.. "TAGv1 title"u8, .. new byte[117]];

    private static byte[] Ape(string title)
    {
        var tag = new APEv2Tag();
        tag.SetTitle(title);
        var ms = new MemoryStream();
        tag.SaveToStream(ms);
        return ms.ToArray();
    }

    private static byte[] Lyrics3(string lyrics)
    {
        var tag = new Lyrics3Tag();
        tag.SetLyrics(lyrics);
        var ms = new MemoryStream();
        tag.SaveToStream(ms);
        return ms.ToArray();
    }

    private string Built(string name, params byte[][] parts)
    {
        var file = Path.Combine(_folder, name);
        File.WriteAllBytes(file, parts.SelectMany(p => p).ToArray());
        return file;
    }

    private static IMAudioFile New(bool settings = true) => new(ImGeneralHelper.DefaultTagModes, settings ? new TestSettings() : null, new CustomFieldMapper());

    /// <summary>An ID3v2 cache holding the title, written to a file and returned as bytes.</summary>
    private byte[] Id3V2Cache(string file, string title)
    {
        var cache = New();
        cache.SetTitle(title);
        cache.SaveId3V2CacheAsFile(file, true);
        return File.ReadAllBytes(file);
    }

    [Fact]
    public void ASecondLoadAnchorsTrailingTagsAtTheEndOfItsOwnFile()
    {
        var audio = New();
        audio.LoadFile(Built("a.mp3", Mp3, Lyrics3("Some words"), Id3V1));
        Assert.True(audio.Lyrics3Tag.Exists);

        // The first file's ID3v1 and Lyrics3 sizes must not shift where the second file's APEv2
        // tag is looked for.
        audio.LoadFile(Built("b.mp3", Mp3, Ape("Second")), true);
        Assert.True(audio.APEv2Tag.Exists);
        Assert.Equal("Second", audio.Title);
    }

    /// <summary>
    /// The in-place write cannot shorten the file, so a Lyrics3 cache smaller than the file's
    /// Lyrics3 tag, or none (as the converter passes), rebuilds it; the ID3v2 cache is the same
    /// size as the file's tag or smaller.
    /// </summary>
    [Theory]
    [InlineData("Title", "Short")]
    [InlineData("Title", null)]
    [InlineData("Old longer title", "Short")]
    public void AShorterOrNoLyrics3LeavesNoStaleBytes(string oldTitle, string lyrics)
    {
        var id32 = Path.Combine(_folder, "c.id32");
        var lyr = Path.Combine(_folder, "c.lyr");
        var id3V2 = Id3V2Cache(Path.Combine(_folder, "old.id32"), oldTitle);
        Id3V2Cache(id32, "Title");
        var newLyrics = lyrics is null ? [] : Lyrics3(lyrics);
        File.WriteAllBytes(lyr, newLyrics);
        var file = Built("c.mp3", id3V2, Mp3, Lyrics3("Some much longer words than before"), Id3V1);
        var audio = New();
        audio.LoadFile(file);

        audio.WriteId3TagsForMpegFileFromId3v2Cache(file, id32, string.Empty, lyrics is null ? string.Empty : lyr);

        var written = New();
        written.LoadFile(file);
        Assert.Equal(written.AudioEndPosition + newLyrics.Length + 128, new FileInfo(file).Length);
        Assert.Equal(Mp3.Length, written.AudioDataSize);
        Assert.Equal(("Title", lyrics ?? string.Empty), (written.Title, written.Lyrics3Tag.Frames.SingleOrDefault(f => f.Key == "Lyrics")?.Value ?? string.Empty));
    }

    [Fact]
    public void AnInstanceWithoutSettingsRebuildsAnMp3WithAnApeTag()
    {
        var id32 = Path.Combine(_folder, "d.id32");
        Id3V2Cache(id32, "A title longer than the tag it replaces");
        var file = Built("d.mp3", Mp3, Ape("Old"));
        var audio = New(false);
        audio.LoadFile(file);
        Assert.True(audio.APEv2Tag.Exists);

        audio.WriteTagsToFile(file, id32, string.Empty, string.Empty);

        var written = New();
        written.LoadFile(file);
        Assert.Equal(Mp3, File.ReadAllBytes(file).AsSpan((int)written.AudioStartPosition, Mp3.Length).ToArray());
        Assert.Equal("A title longer than the tag it replaces", written.Id3V2Tag.Title);
    }

    [Fact]
    public void ATagRemovalThatCannotOpenTheFileThrows()
    {
        var file = Built("f.mp3", Mp3, Id3V1);
        var audio = New();
        audio.LoadFile(file);
        using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
        {
            Assert.ThrowsAny<IOException>(() => audio.RemoveSpecificTags(file, [TagDeleteTypes.Id3V1]));
        }
    }

    [Fact]
    public void RemovingWmaTagsWritesAnEmptyTagAndKeepsTheFileType()
    {
        var file = Path.Combine(_folder, "e.wma");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "wma-mono-8k.wma"), file);
        var audio = New();
        audio.LoadFile(file);
        audio.CopyActiveTagTypeToId3V2();
        Assert.Equal("Tiny Title", audio.Id3V2Tag.Title);

        audio.RemoveSpecificTags(file, [TagDeleteTypes.Wma]);

        Assert.Equal(AudioFileTypes.Wma, audio.ActiveFileType);
        var cleared = New();
        cleared.LoadFile(file);
        Assert.Equal(string.Empty, cleared.Title);
    }
}
