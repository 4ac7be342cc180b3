/*
 * APEv2 tags read from bytes built here from the APEv2 layout (items, then a footer that announces
 * no header) and from the library's own writer: a headerless tag, a setter on a key stored in
 * other case, reusing an instance on a stream without a tag, and picture items.
 */
using System.Text;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats.APEv2;

namespace ZalreLia.Tests;

public class ApeTagTests
{
    private static byte[] Item(string key, byte[] value, int flags)
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(value.Length);
        w.Write(flags);
        w.Write(Encoding.UTF8.GetBytes(key + "\0"));
        w.Write(value);
        return stream.ToArray();
    }

    [Fact]
    public void HeaderlessTagIsReadSetByItsStoredKeyAndForgottenOnAStreamWithoutATag()
    {
        var item = Item("TITLE", "Old"u8.ToArray(), 0);
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(item);
        w.Write("APETAGEX"u8);
        w.Write(2000);
        w.Write(item.Length + 32);
        w.Write(1);
        w.Write(0);
        w.Write(0L);

        var tag = new APEv2Tag();
        tag.LoadFromStream(stream, "a.ape", SeekOrigin.End);
        Assert.Equal((true, "Old", 0L), (tag.Exists, tag.Title, tag.OffsetInStream));

        tag.SetTitle("New");
        var saved = new MemoryStream();
        tag.SaveToStream(saved);
        tag.LoadFromStream(saved, "a.ape", SeekOrigin.End);
        Assert.Equal(("New", true), (tag.Title, tag.ValidHeader));
        Assert.Single(tag.Frames);

        tag.LoadFromStream(new MemoryStream(new byte[64]), "a.ape", SeekOrigin.End);
        Assert.Equal((false, 0L, false), (tag.Exists, tag.Size, tag.ValidHeader));
    }

    [Fact]
    public void PictureDescriptionIsReadAsUtf8AndAnItemCutShortHoldsNoPicture()
    {
        var tag = new APEv2Tag();
        tag.SetPictures([new ImPictureFrame { Data = [1, 2, 3], Description = "Zo\u00eb", PictureType = ImPictureTypes.FrontCover }]);
        var stream = new MemoryStream();
        tag.SaveToStream(stream);
        tag.LoadFromStream(stream, "a.ape", SeekOrigin.End);
        var picture = Assert.Single(tag.Pictures);
        Assert.Equal("Zo\u00eb", picture.Description);
        Assert.Equal(new byte[] { 1, 2, 3 }, picture.Data);

        var frame = new APEv2ImageFrame();
        frame.LoadFromStream(new MemoryStream(Item("A", [0], 2)));
        Assert.False(frame.Exists);
    }
}
