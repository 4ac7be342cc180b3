/*
 * MPEG audio properties and the Lyrics3 v2 block, read with the calls IMAudioFile makes while it
 * loads an MP3: MpegAudioFile at the end of the ID3v2 tag, then Lyrics3Tag ending before ID3v1.
 * Data/mpeg-cbr-8k.mp3 is 2.66 s of 8 kHz mono at 8 kbit/s with no Xing header;
 * Data/mpeg-vbr-8k.mp3 is 2.38 s of 8 kHz mono VBR with a Xing header. Tags are added here.
 */
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.AudioFormats.Mpeg;
using ZalreLia.TagFormats.Lyrics3;

namespace ZalreLia.Tests;

public class MpegLyrics3Tests
{
    private static byte[] Data(string name) => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", name));

    /// <summary>
    /// An ID3v2.3 tag of only padding, size bytes in all.
    /// </summary>
    private static byte[] Id3V2Block(int size)
    {
        var block = new byte[size];
        Encoding.ASCII.GetBytes("ID3\x03\x00\x00").CopyTo(block, 0);
        var body = size - 10;
        block[6] = (byte)(body >> 21 & 0x7f);
        block[7] = (byte)(body >> 14 & 0x7f);
        block[8] = (byte)(body >> 7 & 0x7f);
        block[9] = (byte)(body & 0x7f);
        return block;
    }

    private static byte[] Id3V1Block()
    {
        var block = new byte[128];
        Encoding.ASCII.GetBytes("TAGv1 title").CopyTo(block, 0);
        return block;
    }

    private static string WriteTemp(params byte[][] parts)
    {
        var path = Path.GetTempFileName();
        File.WriteAllBytes(path, parts.SelectMany(p => p).ToArray());
        return path;
    }

    [Fact]
    public void Mp3WithId3V2Lyrics3AndId3V1_ReadsAudioPropertiesAndLyrics3()
    {
        var audio = Data("mpeg-cbr-8k.mp3");
        // Written by hand from the Lyrics3 v2 layout: size 65 counts "LYRICSBEGIN" up to the
        // last field.
        var lyrics3 = Encoding.ASCII.GetBytes(
            "LYRICSBEGIN" + "IND0000210" + "LYR00009Some text" + "EAR00006Singer" + "ETT00005Song!" + "000065LYRICS200");
        var path = WriteTemp(Id3V2Block(256), audio, lyrics3, Id3V1Block());
        try
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var mpeg = new MpegAudioFile();
            mpeg.LoadFromStream(stream, path, 256);
            var lyrics = new Lyrics3Tag();
            lyrics.LoadFromStream(stream, path, SeekOrigin.End, -128);

            Assert.True(mpeg.Exists);
            Assert.True(mpeg.IsValid);
            Assert.Equal(2, mpeg.Duration);
            Assert.Equal(8, mpeg.Bitrate);
            Assert.Equal(8000, mpeg.SampleRate);
            Assert.False(mpeg.IsVbr);
            Assert.Equal((byte)IAudioFile.ChannelType.Mono, mpeg.Channels);
            Assert.Equal("MPEG 2.5 Layer 3", mpeg.Version);
            Assert.Equal(new FileInfo(path).Length, mpeg.FileSize);

            Assert.True(lyrics.Exists);
            Assert.Equal("Singer", lyrics.Artist);
            Assert.Equal("Song!", lyrics.Title);
            Assert.Equal("", lyrics.Album);
            Assert.Equal(256 + audio.Length, lyrics.OffsetInStream);
            Assert.Equal(lyrics3.Length, lyrics.Size);
            Assert.Contains(lyrics.Frames, f => f.Key == "Lyrics" && f.Value == "Some text");

            // Writing the loaded tag back gives the block it was read from.
            var saved = new MemoryStream();
            lyrics.SaveToStream(saved);
            Assert.Equal(lyrics3, saved.ToArray());
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void VbrFile_BitrateAndDurationComeFromXingHeader()
    {
        var path = WriteTemp(Data("mpeg-vbr-8k.mp3"));
        try
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var mpeg = new MpegAudioFile();
            mpeg.LoadFromStream(stream, path, 0);

            // Xing: 33 frames of 576 samples at 8 kHz = 2.376 s and 3,168 bytes, so
            // 3168 * 8 / 2.376 = 10.7 kbit/s; the first frame alone says 32.
            Assert.True(mpeg.Exists);
            Assert.True(mpeg.IsVbr);
            Assert.Equal(11, mpeg.Bitrate);
            Assert.Equal(2, mpeg.Duration);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void SecondId3V2BlockAtOffset_NoFramesThere_FoundAtIMAudioFileRetry()
    {
        var path = WriteTemp(Id3V2Block(256), Id3V2Block(300), Data("mpeg-cbr-8k.mp3"));
        try
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var mpeg = new MpegAudioFile();
            mpeg.LoadFromStream(stream, path, 256);
            Assert.False(mpeg.Exists);

            // IMAudioFile retries at the second block's OffsetInStream + Size - 10.
            mpeg.LoadFromStream(stream, path, 256 + 300 - 10);
            Assert.True(mpeg.Exists);
            Assert.Equal(8, mpeg.Bitrate);

            var lyrics = new Lyrics3Tag();
            lyrics.LoadFromStream(stream, path, SeekOrigin.End, 0);
            Assert.False(lyrics.Exists);
            Assert.Equal(0, lyrics.Size);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void Lyrics3FieldsSet_SaveToStream_ReadBack()
    {
        var tag = new Lyrics3Tag();
        tag.SetArtist("Artist Ä");
        tag.SetTitle("Title");
        tag.SetAlbum("Album");
        tag.SetComment("Comment");
        tag.SetLyricist("Writer");
        tag.SetLyrics("[00:01]Line one\r\n[00:05]Line two");
        tag.SetGenre("Rock");
        tag.SetTitle("");
        tag.SetTitle("New title");

        var stream = new MemoryStream();
        stream.Write(new byte[100]);
        tag.SaveToStream(stream);
        var blockLength = stream.Length - 100;
        stream.Write(Id3V1Block());

        var read = new Lyrics3Tag();
        read.LoadFromStream(stream, "", SeekOrigin.End, -128);

        Assert.True(read.Exists);
        Assert.Equal(100, read.OffsetInStream);
        Assert.Equal(blockLength, read.Size);
        Assert.Equal("Artist Ä", read.Artist);
        Assert.Equal("New title", read.Title);
        Assert.Equal("Album", read.Album);
        Assert.Equal("Comment", read.Comment);
        Assert.Equal("", read.Genre);
        Assert.Equal(
            ["Lyrics", "Comment", "Lyricist", "Album", "Artist", "Title"],
            read.Frames.Select(f => f.Key));
        Assert.Equal("[00:01]Line one\r\n[00:05]Line two", read.Frames[0].Value);
        // IND: lyrics present, with time stamps.
        Assert.StartsWith("LYRICSBEGININD0000211", Encoding.Latin1.GetString(stream.ToArray(), 100, (int)blockLength));
    }
}
