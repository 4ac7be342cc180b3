/*
 * Writing an M4A tag the way the converter does: load the file, copy its tag into the ID3v2 cache,
 * change a field, save the cache as a file and write it back with WriteTagsToFile, which replaces
 * the meta atom and resizes its ancestors; with moov after mdat the chunk offsets stay where they
 * are (the file with moov first is written in LibraryJobTests).
 */
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.M4A;
using ZalreLia.Helpers;

namespace ZalreLia.Tests;

public class M4AWriteTests
{
    [Fact]
    public void WriteTagsToFileReplacesTheTagAndKeepsTheAudioInPlace()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var file = Path.Combine(folder, "m4a-moov-last.m4a");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "m4a-moov-last.m4a"), file);
        var cache = Path.Combine(folder, "cache.id32");
        var settings = new TestSettings();
        var mapper = new CustomFieldMapper();
        try
        {
            var source = new IMAudioFile(ImGeneralHelper.DefaultTagModes, settings, mapper);
            source.LoadFile(file);
            source.CopyActiveTagTypeToId3V2();
            source.SetTitle("A much longer title than the one the file came with");
            source.SetAlbum(string.Empty);
            source.SaveId3V2CacheAsFile(cache, true);

            source.WriteTagsToFile(file, cache, string.Empty, string.Empty);

            var result = new IMAudioFile(ImGeneralHelper.DefaultTagModes, settings, mapper);
            result.LoadFile(file);
            Assert.Equal(AudioFileTypes.M4A, result.ActiveFileType);
            Assert.Equal("A much longer title than the one the file came with", result.Title);
            Assert.Equal(string.Empty, result.Album);
            Assert.Equal("Test Artist", result.Artist);
            Assert.Equal(3, result.CurrentTrack);
            Assert.Equal(2, result.GetAudioProperties.Duration);

            // The chunk offsets still point just past mdat's header.
            using var stream = File.OpenRead(file);
            var audio = new M4AAudioFile { LoadStco = true };
            audio.LoadFromStream(stream, file, 0);
            stream.Position = audio.M4AstcoAtom.ChunkList[0] - 4;
            Assert.Equal("mdat", M4AHelpers.GetString(stream, 4));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
