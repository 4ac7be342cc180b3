/*
 * ID3v2 frames read from hand-built ID3v2.4 tags and saved by Id3V2Tag: user text/URL frame
 * lengths, the save options that rewrite frames (PCDJ BPM, MMJB preference) and UTF-16 BOMs.
 */
using ZalreLia.TagFormats.ID3v2;
using static ZalreLia.Tests.Id3V2CommApicFrameTests;

namespace ZalreLia.Tests;

public class Id3V2FrameTests
{
    private static byte[] Frame(string id, byte[] data) => Id3V2CommApicFrameTests.Frame(id, data, false);

    private static Id3V2Tag Load(byte[] tagBytes)
    {
        var ms = new MemoryStream([.. tagBytes, .. new byte[64]]); // the audio after the tag
        var tag = new Id3V2Tag(null, null);
        tag.LoadFromStream(ms, string.Empty, SeekOrigin.Begin, 0);
        return tag;
    }

    [Theory]
    // Unicode flag, description without BOM, content with BOM.
    [InlineData("TXXX", new byte[] { 1, 0x41, 0x42, 0x43, 0, 0xFF, 0xFE, 0x78, 0 }, "x")]
    // Unicode flag, description without BOM, URL in Latin-1.
    [InlineData("WXXX", new byte[] { 1, 0x41, 0x42, 0x43, 0, 0x68, 0x3A, 0x2F, 0x2F, 0x61, 0x2F, 0x63 }, "h://a/c")]
    // Unicode description with BOM, URL in Latin-1: its last byte is part of the link.
    [InlineData("WXXX", new byte[] { 1, 0xFF, 0xFE, 0x41, 0, 0, 0, 0x68, 0x3A, 0x2F, 0x2F, 0x61, 0x2F, 0x63 }, "h://a/c")]
    public void UnicodeUserFrame_ReadsItsContentAndNoMore(string id, byte[] data, string content)
    {
        var tag = LoadV24(Frame(id, data), Frame("TIT2", [0, .. Latin1("Next")]));

        Assert.Equal(content, Assert.Single(tag.TxxxFramesAll).Content);
        Assert.Equal("Next", tag.Title);
    }

    [Fact]
    public void SavingTwice_KeepsFramesAndWritesTheOptions()
    {
        var tag = LoadV24(
            Frame("WXXX", [0, .. Latin1("shop"), 0, .. Latin1("http://ü.de")]),
            Frame("TIT2", [0, .. Latin1("ÿes")]),
            Frame("TBPM", [0, .. Latin1("120")]),
            Frame("POPM", [.. Latin1("Default"), 0, 255]));
        tag.TagModes.SaveId3V24 = true;
        tag.TagModes.SaveInUnicode = true;
        tag.TagModes.SavePCDJBPM = true;
        tag.TagModes.SaveMMJBRating = true;

        tag.SaveToStream(new MemoryStream());
        var ms = new MemoryStream();
        tag.SaveToStream(ms);
        var bytes = ms.ToArray();
        var loaded = Load(bytes);

        Assert.Equal("WXXX", Assert.Single(loaded.TxxxFramesAll).Key);
        // A UTF-16 value starting with ÿ (FF 00) still gets its BOM.
        Assert.Contains("01-FF-FE-FF-00-65-00", BitConverter.ToString(bytes));
        Assert.Equal("ÿes", loaded.Title);
        Assert.Equal("120.00", loaded.Bpm);
        Assert.Equal("EXCELLENT", loaded.Preference);
    }

    [Theory]
    [InlineData(3, 0x40, new byte[] { 0, 0, 0, 6, 0, 0, 0, 0, 0, 0 })] // v2.3 extended header
    [InlineData(4, 0x20, new byte[0])] // experimental flag, no extended header
    public void HeaderFlags_FramesAfterTheHeaderAreRead(byte version, byte flags, byte[] extendedHeader)
    {
        byte[] title = [.. "TIT2"u8, 0, 0, 0, 5, 0, 0, 0, .. Latin1("Next")];
        var body = extendedHeader.Concat(title).Concat(new byte[16]).ToArray();

        Assert.Equal("Next", Load([.. "ID3"u8, version, 0, flags, .. SyncSafe(body.Length), .. body]).Title);
    }

    [Fact]
    public void NumberedGenreFollowedByText_KeepsTheText()
    {
        Assert.Equal("Disco, Eurodisco", Id3V2Helpers.TranslateGenre("(4)Eurodisco"));
    }
}
