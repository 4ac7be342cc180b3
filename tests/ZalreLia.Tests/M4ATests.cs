/*
 * MP4 audio (.m4a): the atom walk and audio properties of M4AAudioFile, and the ilst tag of M4ATag
 * read from, and written as, a whole meta atom. Both data files hold the same 2 s of 8 kHz mono
 * AAC (about 16 kbit/s) tagged with title, artist, album, track 3/12, genre and an 8x8 PNG cover;
 * m4a-moov-first.m4a has moov before mdat, m4a-moov-last.m4a after it.
 */
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.M4A;
using ZalreLia.TagFormats.ID3v2;
using ZalreLia.TagFormats.M4A;

namespace ZalreLia.Tests;

public class M4ATests
{
    private static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);

    /// <summary>
    /// Reads the ilst tag held in the given meta atom.
    /// </summary>
    private static M4ATag LoadTag(Stream stream, M4AAtom meta)
    {
        var tag = new M4ATag(null, null);
        // Reading starts at meta.Offset + 8, just past the atom's 4-byte size and 4-byte name, so
        // a meta atom at offset 1,000 is read from 1,008.
        tag.LoadFromStream(stream, string.Empty, SeekOrigin.Begin, (int)meta.Offset + 8);
        return tag;
    }

    [Theory]
    [InlineData("m4a-moov-first.m4a", false)]
    [InlineData("m4a-moov-last.m4a", true)]
    public void LoadsPropertiesTagAndTheAtomsTheWriterNeeds(string name, bool moovAfterMdat)
    {
        using var stream = File.OpenRead(DataFile(name));
        // LoadStco is set so that the chunk offset table is loaded for the checks on M4AstcoAtom
        // further down.
        var audio = new M4AAudioFile { LoadStco = true };
        // The start offset is 0 because nothing comes before the first atom in these files.
        audio.LoadFromStream(stream, DataFile(name), 0);

        Assert.True(audio.Exists);
        Assert.False(audio.IsVideo);
        Assert.Equal(2, audio.Duration);
        Assert.Equal(16, audio.Bitrate);
        Assert.Equal(8000, audio.SampleRate);
        Assert.Equal(1, audio.Channels);
        Assert.Equal(stream.Length, audio.FileSize);
        Assert.Equal(moovAfterMdat, audio.MoovAtomAppearsAfterMdatAtom);

        // The writer resizes every ancestor of meta and shifts the chunk offsets; the single chunk
        // starts right after mdat's header.
        var udta = audio.ParentAtom(audio.MetaAtom);
        Assert.Equal("udta", udta.Name);
        Assert.Equal("moov", audio.ParentAtom(udta).Name);
        // moov is top-level, so ParentAtom returns null one step above it, and meta, udta and moov
        // form the whole chain of ancestors.
        Assert.Null(audio.ParentAtom(audio.ParentAtom(udta)));
        Assert.Equal(1u, audio.M4AstcoAtom.NumberOfEntries);
        // Stepping back 4 bytes from the first chunk offset lands on the name field of mdat's
        // 8-byte header, because stco offsets are absolute file positions.
        stream.Position = audio.M4AstcoAtom.ChunkList[0] - 4;
        Assert.Equal("mdat", M4AHelpers.GetString(stream, 4));

        // LoadTag seeks from the start of the stream itself, so the position left by the check
        // above does not matter.
        var tag = LoadTag(stream, audio.MetaAtom);
        Assert.True(tag.Exists);
        Assert.Equal("Test Title", tag.Title);
        Assert.Equal("Test Artist", tag.Artist);
        Assert.Equal("Test Album", tag.Album);
        Assert.Equal("Jazz", tag.Genre);
        Assert.Equal(3, tag.CurrentTrack);
        Assert.Equal(12, tag.TotalTracks);
        var cover = Assert.Single(tag.Pictures);
        Assert.Equal("image/png", cover.MIMEType);
        Assert.Equal(96, cover.Data.Length);
    }

    [Fact]
    public void SaveToStreamWritesAMetaAtomOfMetaDataSizeThatReadsBack()
    {
        using var stream = File.OpenRead(DataFile("m4a-moov-first.m4a"));
        var audio = new M4AAudioFile();
        audio.LoadFromStream(stream, stream.Name, 0);
        var tag = LoadTag(stream, audio.MetaAtom);

        tag.SetTitle("Neuer Titel ©");
        // An empty album removes the ©alb atom instead of writing an empty value, as the read-back
        // checks show.
        tag.SetAlbum(string.Empty);
        tag.SetTrack(new ImTrackNumber { Current = 5, Total = 9 });
        tag.SetBpm("120");
        tag.SetMusicBrainzAlbumId("mb-album");
        tag.SetReleaseType(ReleaseTypes.Compilation);
        // The POPM rating of 196 comes back unchanged, both as Rating and in the single Ratings
        // entry with its e-mail field.
        tag.SetRating(new List<IId3V2POPMFrame> { new Id3V2POPMFrame("POPM") { EMail = "user", Rating = 196 } });
        var date = new ImDate();
        date.Populate("2001-03-05");
        tag.SetRecordingDate(date);

        using var saved = new MemoryStream();
        tag.SaveToStream(saved);
        // MetaDataSize after the save equals the number of bytes written.
        Assert.Equal(tag.MetaDataSize, (uint)saved.Length);
        saved.Position = 0;
        // The big-endian size field of the atom covers the whole output, so nothing follows the
        // meta atom.
        Assert.Equal(saved.Length, M4AHelpers.ReadBigEndian(saved, 4));
        Assert.Equal("meta", M4AHelpers.GetString(saved, 4));

        // An atom at offset 0 makes LoadTag start at byte 8, right after the header checked above.
        var back = LoadTag(saved, new M4AAtom { Offset = 0 });
        Assert.Equal("Neuer Titel ©", back.Title);
        Assert.Equal("Test Artist", back.Artist);
        Assert.Equal(string.Empty, back.Album);
        Assert.DoesNotContain(back.Frames, f => f.Key == "©alb");
        // ©too is present although no call here sets it, so the save adds it.
        Assert.Contains(back.Frames, f => f.Key == "©too");
        Assert.Equal(5, back.CurrentTrack);
        Assert.Equal(9, back.TotalTracks);
        Assert.Equal("120", back.Bpm);
        Assert.Equal("mb-album", back.MusicBrainzAlbumId);
        Assert.Equal(ReleaseTypes.Compilation, back.ReleaseType);
        Assert.Equal(196, back.Rating);
        Assert.Equal("user", Assert.Single(back.Ratings).EMail);
        Assert.Equal(2001, back.RecordingDate.Year);
        Assert.Equal(3, back.RecordingDate.Month);
        Assert.Equal(96, Assert.Single(back.Pictures).Data.Length);
    }

    [Fact]
    public void CreateMetaAtomMarksTheEndOfUdtaWhereNoTagIsRead()
    {
        using var stream = File.OpenRead(DataFile("m4a-moov-last.m4a"));
        var audio = new M4AAudioFile();
        audio.LoadFromStream(stream, stream.Name, 0);
        var udta = audio.ParentAtom(audio.MetaAtom);

        // The new atom sits at the first byte past udta's end with size 0, and its parent is the
        // same udta object, not a copy.
        var created = audio.CreateMetaAtom();

        Assert.Equal(udta.Offset + udta.Size, created.Offset);
        Assert.Equal(0u, created.Size);
        Assert.Same(udta, audio.ParentAtom(created));
        // Loading at created.Offset + 8 finds no tag, and Title then reads as an empty string
        // rather than null.
        var tag = LoadTag(stream, created);
        Assert.False(tag.Exists);
        Assert.Equal(string.Empty, tag.Title);
    }
}
