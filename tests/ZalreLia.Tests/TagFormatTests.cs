/*
 * Tag blocks written to a stream and read back through the library's own readers: ID3v1, APEv2
 * and single ID3v2 text frames (plain and unsynchronised); and the field weighting that picks a
 * value per file type from the type the file name gives.
 */
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.APEv2;
using ZalreLia.TagFormats.ID3v1;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.Tests;

public class TagFormatTests
{
    /// <summary>
    /// The bytes run 0-255 and then 0-43 because the cast wraps, and the last 128 bytes start with
    /// 172, 173, 174, not "TAG", so they hold no ID3v1 block.
    /// </summary>
    private static readonly byte[] Audio = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();

    [Fact]
    public void Id3V1TagWrittenAfterTheAudioIsReadBack()
    {
        var tag = new Id3V1Tag();
        // ID3v1 title fields are 30 bytes, so only the first 30 characters, "A title that is
        // longer than th", come back.
        tag.SetTitle("A title that is longer than thirty characters");
        tag.SetArtist("Artist");
        tag.SetAlbum("Album");
        tag.SetComment("Comment");
        tag.SetGenre("Rock");
        tag.SetRecordingDate(new ImDate { Year = 1999 });
        // A track number makes this an ID3v1.1 tag (version "1.1" below), which keeps the track in
        // the last byte of the comment field.
        tag.SetTrack(new ImTrackNumber { Current = 7, Total = 12 });
        var stream = new MemoryStream();
        stream.Write(Audio);
        tag.SaveToStream(stream);

        var read = new Id3V1Tag();
        // With no origin given, the tag is read from the last 128 bytes, so OffsetInStream is 300,
        // the length of the audio.
        read.LoadFromStream(stream, "a.mp3");

        Assert.True(read.Exists);
        Assert.Equal(Audio.Length + 128, stream.Length);
        Assert.Equal(Audio.Length, read.OffsetInStream);
        Assert.Equal("1.1", read.Version);
        Assert.Equal("A title that is longer than th", read.Title);
        Assert.Equal(("Artist", "Album", "Comment", "Rock"), (read.Artist, read.Album, read.Comment, read.Genre));
        // The year set through SetRecordingDate comes back through ReleaseDate.
        Assert.Equal(1999, read.ReleaseDate.Year);
        Assert.Equal(7, read.CurrentTrack);
    }

    [Fact]
    public void Id3V1TagWithoutTrackKeepsTheWholeCommentAndAStreamWithoutTagHasNone()
    {
        var tag = new Id3V1Tag();
        // Without a track, the comment keeps all 30 bytes, the version stays "1.0" and
        // CurrentTrack reads -1.
        tag.SetComment(new string('c', 30));
        var stream = new MemoryStream();
        tag.SaveToStream(stream);

        var read = new Id3V1Tag();
        read.LoadFromStream(stream, "a.mp3");
        Assert.Equal(("1.0", new string('c', 30), -1), (read.Version, read.Comment, read.CurrentTrack));

        // Reloading the same instance from audio with no tag resets Exists and clears the earlier
        // comment.
        read.LoadFromStream(new MemoryStream(Audio), "a.mp3");
        Assert.False(read.Exists);
        Assert.Equal(string.Empty, read.Comment);
    }

    [Fact]
    public void ApeTagWrittenAfterTheAudioIsReadBackFromItsEnd()
    {
        var tag = new APEv2Tag();
        tag.SetArtist("Artist");
        tag.SetTitle("Title \u00e9");
        tag.SetTrack(new ImTrackNumber { Current = 3, Total = 10 });
        tag.SetRecordingDate(new ImDate { Year = 2001, Month = 2, Day = 3 });
        tag.SetTemperature(21.5f);
        // No MIME type is set here, yet the picture comes back as image/png; its data begins with
        // the PNG signature bytes 89 50 4E 47.
        tag.SetPictures([new ImPictureFrame { Data = [0x89, 0x50, 0x4E, 0x47, 1, 2], Description = "front", PictureType = ImPictureTypes.FrontCover }]);
        var stream = new MemoryStream();
        stream.Write(Audio);
        tag.SaveToStream(stream);

        var read = new APEv2Tag();
        // SeekOrigin.End finds the tag from its footer at the end of the stream, and the tag
        // begins right after the 300 audio bytes.
        read.LoadFromStream(stream, "a.wv", SeekOrigin.End);

        Assert.True(read.Exists);
        Assert.Equal(Audio.Length, read.OffsetInStream);
        Assert.Equal(("Artist", "Title \u00e9", 3, 10), (read.Artist, read.Title, read.CurrentTrack, read.TotalTracks));
        Assert.Equal("2001-02-03", ValviDexHelpers.GetDateTimeStringForSave(read.RecordingDate));
        Assert.Equal(21.5f, read.Temperature);
        var picture = Assert.Single(read.Pictures);
        Assert.Equal((ImPictureTypes.FrontCover, "front", "image/png"), (picture.PictureType, picture.Description, picture.MIMEType));
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2 }, picture.Data);
    }

    [Fact]
    public void ApeTemperatureOfZeroIsNotWritten()
    {
        var tag = new APEv2Tag();
        tag.SetArtist("Artist");
        // A temperature of 0 counts as unset, so no Temperature item is written and reading gives
        // 0.
        tag.SetTemperature(0f);
        var stream = new MemoryStream();
        tag.SaveToStream(stream);

        var read = new APEv2Tag();
        read.LoadFromStream(stream, "a.ape", SeekOrigin.End);

        Assert.Equal(0f, read.Temperature);
        Assert.DoesNotContain(read.Frames, f => f.Key == "Temperature");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Id3V2TextFrameIsReadBackInEitherEncoding(bool unicode)
    {
        // The content includes a character outside Latin-1, and it is checked in both save modes,
        // each read back with default modes.
        var frame = new Id3V2TextFrame("TIT2") { Content = "Title \u00e9\u4e2d" };
        var stream = new MemoryStream();
        frame.SaveToStream(stream, new Id3V2TagModes { SaveInUnicode = unicode }, null);
        stream.Position = 0;

        var read = ReadFrame(stream, new Id3V2TagModes());

        Assert.Equal(("TIT2", "Title \u00e9\u4e2d"), (read.Key, read.Content));
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void Id3V24FrameSizeIsSyncSafe()
    {
        var frame = new Id3V2TextFrame("TALB") { Content = new string('a', 200) };
        var stream = new MemoryStream();
        frame.SaveToStream(stream, new Id3V2TagModes { SaveId3V24 = true }, null);

        // 1 encoding byte + 200 = 201 = 1 * 128 + 73.
        Assert.Equal(new byte[] { 0, 0, 1, 73 }, stream.ToArray()[4..8]);
        stream.Position = 0;
        // TrueId3V24 makes the reader decode 00 00 01 49 as sync-safe, giving 201; read as a plain
        // 32-bit number it would be 329.
        Assert.Equal(new string('a', 200), ReadFrame(stream, new Id3V2TagModes { TrueId3V24 = true }).Content);
    }

    [Fact]
    public void UnsynchronisedFrameDropsTheZeroAfterEachFF()
    {
        // Frame flags 0x02: this frame is unsynchronised. The stored bytes FF 00 stand for FF.
        byte[] body = [0x00, (byte)'a', 0xFF, 0x00, (byte)'b', 0xFF, 0x00, 0x00, (byte)'c'];
        // The header is "TPE1", a 4-byte size of 9 (held in the last byte) and flag bytes 00 02,
        // and the body opens with encoding byte 0.
        var bytes = Encoding.ASCII.GetBytes("TPE1").Concat(new byte[] { 0, 0, 0, (byte)body.Length, 0, 0x02 }).Concat(body).ToArray();

        var read = ReadFrame(new MemoryStream(bytes), new Id3V2TagModes());

        Assert.Equal("a\u00ffb\u00ff\0c", read.Content);
        // One 00 is dropped after each FF, so FF 00 FF 00 00 becomes FF FF 00, three bytes, with
        // the last zero kept as data.
        Assert.Equal(new byte[] { 0xFF, 0xFF, 0x00 }, Id3V2Helpers.ResynchronizeData([0xFF, 0x00, 0xFF, 0x00, 0x00], out var size));
        Assert.Equal(3, size);
    }

    /// <summary>
    /// Reads a frame header, then reads the text frame body from where the header ended, passing
    /// the header's unsynchronisation flag; the BinaryReader leaves the stream open so the body can
    /// still be read after the reader is disposed.
    /// </summary>
    private static Id3V2TextFrame ReadFrame(Stream stream, Id3V2TagModes modes)
    {
        var header = new Id3V2FrameHeader();
        using (var reader = new BinaryReader(stream, Encoding.ASCII, true))
        {
            header.LoadFromStream(reader, modes);
        }

        var frame = new Id3V2TextFrame(header);
        frame.LoadFromStream(stream, header.Unsynchronization);
        return frame;
    }

    [Theory]
    [InlineData("a.mp3", false, "id3v2")]
    [InlineData("a.mp3", true, "ape")]
    [InlineData("a.aac", false, "id3v2")]
    [InlineData("a.aiff", false, "id3v2")]
    [InlineData("a.mpc", true, "ape")]
    [InlineData("a.ape", false, "ape")]
    [InlineData("a.flac", false, "vorbis")]
    [InlineData("a.ogg", false, "ogg")]
    [InlineData("a.wma", false, "wma")]
    [InlineData("a.m4a", false, "m4a")]
    [InlineData("a.wav", false, "wav")]
    [InlineData("a.id32", true, "ape")]
    [InlineData("a.l3", false, "lyrics3")]
    [InlineData("a.xyz", false, "")]
    public void FieldIsTakenFromTheTagThatTheFileNameSelects(string file, bool apeFirst, string expected)
    {
        // The type comes from the extension, and each argument holds the name of its own slot
        // (id3v2, ape, vorbis, ogg, wma, m4a, wav, lyrics3, id3v1), so the result shows which slot
        // was taken; with apeFirst, ape wins for .mp3, .mpc and .id32, and .xyz gives an empty
        // string.
        var type = ValviDexHelpers.ActiveFileTypeFromFilename(file);

        Assert.Equal(expected, ValviDexFieldHelper.WeigthenedStringExtended(type, apeFirst,
            "id3v2", "ape", "vorbis", "ogg", "wma", "m4a", "wav", "lyrics3", "id3v1"));
    }

    [Fact]
    public void EmptyOrPaddedValuesFallBackAlongTheChain()
    {
        var mp3 = ValviDexHelpers.ActiveFileTypeFromFilename("a.mp3");

        // The value " \0" counts as empty, so mp3 falls from id3v2 to ape.
        Assert.Equal("ape", ValviDexFieldHelper.WeigthenedStringExtended(mp3, false, " \0", "ape", "", "", "", "", "", "", "id3v1"));
        // Vorbis is not in the mp3 chain, so with id3v2 and ape empty the id3v1 value wins.
        Assert.Equal("id3v1", ValviDexFieldHelper.WeigthenedStringExtended(mp3, false, "", "", "vorbis", "", "", "", "", "", "id3v1"));
        // Inner NULs become spaces and the trailing one is dropped, so "A\0B\0" gives "A B".
        Assert.Equal("A B", ValviDexFieldHelper.WeigthenedStringExtended(mp3, false, "A\0B\0", "", "", "", "", "", "", "", ""));
        // A null id3v2 value is passed over like an empty one.
        Assert.Equal("ape", ValviDexFieldHelper.WeigthenedStringExtended(mp3, false, null, "ape", "", "", "", "", "", "", "id3v1"));
        // With apeFirst, and with id3v2 null and ape empty, the lyrics3 value is taken.
        Assert.Equal("lyrics3", ValviDexFieldHelper.WeigthenedStringExtended(mp3, true, null, "", "", "", "", "", "", "lyrics3", ""));
        // For FLAC, a vorbis value of 0 counts as missing, and the last value, 5, wins over
        // id3v2's 1 and ape's 2.
        Assert.Equal(5, ValviDexFieldHelper.WeigthenedInt(ValviDexHelpers.ActiveFileTypeFromFilename("a.flac"), false, 1, 2, 0, 4, 6, 7, 8, 9, 5));

        // Default dates count as missing, so the 1980 date in the last slot is returned.
        var flacDate = ValviDexFieldHelper.WeigthenedDate(ValviDexHelpers.ActiveFileTypeFromFilename("a.flac"), false,
            default, default, default, default, default, default, default, default, new ImDate { Year = 1980 });
        Assert.Equal(1980, flacDate.Year);
    }
}
