/*
 * Vorbis comment blocks read and written by VorbisTag with the default key lists of
 * VorbisFrameConverter (nothing calls VorbisFrameManager.Init, so a new converter must already
 * hold them), and the JSON form VorbisFrameManager stores the lists in.
 */
using System.Text;
using System.Text.Json;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats.Vorbis;

namespace ZalreLia.Tests;

public class VorbisTagKeyListTests
{
    /// <summary>
    /// Builds a Vorbis comment body with no packet header. The vendor string, the comment count and
    /// each comment are written with a little-endian 32-bit prefix. Each length is a count of UTF-8
    /// bytes, so "Ärtist" has a prefix of 7, not 6.
    /// </summary>
    private static byte[] CommentBlock(params string[] comments)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        var vendor = "test vendor"u8.ToArray();
        w.Write(vendor.Length);
        w.Write(vendor);
        w.Write(comments.Length);
        foreach (var c in comments)
        {
            var bytes = Encoding.UTF8.GetBytes(c);
            w.Write(bytes.Length);
            w.Write(bytes);
        }

        return ms.ToArray();
    }

    private static VorbisTag Load(byte[] block, int offset = 0)
    {
        var tag = new VorbisTag(null, null);
        // The offset is the start position measured from the beginning of the stream. The Ogg test
        // uses it to skip the 7-byte header.
        tag.LoadFromStream(new MemoryStream(block), string.Empty, SeekOrigin.Begin, offset);
        return tag;
    }

    private static byte[] Save(VorbisTag tag)
    {
        var ms = new MemoryStream();
        tag.SaveToStream(ms);
        return ms.ToArray();
    }

    [Fact]
    public void CommentBlock_IsReadWithTheDefaultKeys_AndWrittenBack()
    {
        // These keys mix cases, contain a space and include alternative names. Each must map to
        // its property through the default key lists alone.
        var tag = Load(CommentBlock(
            "ARTIST=Ärtist", "title=Song", "ALBUM ARTIST=Band", "TRACKNUMBER=3/12", "DISCNUMBER=1/2",
            "DATE=2001-05-06", "LABELNO=LBL 7", "H2_RELEASE_TYPE=5", "ORGANIZATION=Label"));

        Assert.Equal("Ärtist", tag.Artist);
        Assert.Equal("Song", tag.Title); // keys are upper-cased on load
        Assert.Equal("Band", tag.AlbumArtist);
        Assert.Equal(3, tag.CurrentTrack);
        Assert.Equal(12, tag.TotalTracks);
        Assert.Equal(2, tag.TotalCds);
        Assert.Equal(2001, tag.RecordingDate.Year);
        Assert.Equal("LBL 7", tag.CatalogNumber);
        Assert.Equal((ReleaseTypes)5, tag.ReleaseType); // older key read as fallback
        Assert.Equal("Label", tag.Publisher);

        tag.SetComment("new comment");
        tag.SetReleaseType((ReleaseTypes)7);
        // With IsFlac set, the saved block is expected to carry no Ogg header, so it reloads from
        // offset 0.
        tag.IsFlac = true;
        var again = Load(Save(tag));

        Assert.Equal("Ärtist", again.Artist);
        Assert.Equal("new comment", again.Comment);
        Assert.Equal((ReleaseTypes)7, again.ReleaseType); // written key comes before the older one
        Assert.Equal(12, again.TotalTracks);
    }

    [Fact]
    public void OggBlock_StartsWithTheCommentHeaderSignature()
    {
        var tag = Load(CommentBlock("ARTIST=A"));
        // With IsFlac cleared, the block gains a 7-byte header: the packet type 3 followed by the
        // six ASCII bytes of "vorbis".
        tag.IsFlac = false;

        var saved = Save(tag);

        byte[] signature = [3, .. "vorbis"u8];
        Assert.Equal(signature, saved[..7]);
        Assert.Equal("A", Load(saved, 7).Artist);
    }

    [Fact]
    public void KeyLists_SurviveTheJsonRoundTrip()
    {
        // Two keys in a non-default order check that both the values and their order survive
        // serialization.
        var converter = new VorbisFrameConverter { ArtistList = ["PERFORMER", "ARTIST"] };

        var copy = JsonSerializer.Deserialize<VorbisFrameConverter>(JsonSerializer.Serialize(converter));

        // Reflection collects every public List<string> property. The expected count of 82 must
        // change whenever a key list is added or removed.
        var lists = typeof(VorbisFrameConverter).GetProperties().Where(p => p.PropertyType == typeof(List<string>)).ToList();
        Assert.Equal(82, lists.Count);
        foreach (var p in lists)
        {
            // Lists are compared element by element, so order matters here.
            Assert.Equal((List<string>)p.GetValue(converter), (List<string>)p.GetValue(copy));
        }

        Assert.Equal(new List<string> { "PERFORMER", "ARTIST" }, copy.ArtistList);
        // Clear is expected to empty the lists, and InitDefaults to restore the default keys; for
        // titles that is the single key "TITLE".
        copy.Clear();
        Assert.Empty(copy.TitleList);
        copy.InitDefaults();
        Assert.Equal(new List<string> { "TITLE" }, copy.TitleList);
    }
}
