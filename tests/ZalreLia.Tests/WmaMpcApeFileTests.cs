/*
 * WMA, Musepack and Monkey's Audio files through IMAudioFile, the way the program uses them: load
 * and read tags and audio properties, write a WMA tag from a saved ID3v2 cache, remove WMA tags.
 * The test project compiles this file only once ImGeneralHelper is part of the library build.
 */
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;

namespace ZalreLia.Tests;

public class WmaMpcApeFileTests
{
    private static IMAudioFile NewFile() => new(ImGeneralHelper.DefaultTagModes, new TestSettings(), new CustomFieldMapper());

    private static string CopyOfData(string folder, string name)
    {
        var file = Path.Combine(folder, name);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", name), file);
        return file;
    }

    [Fact]
    public void WmaLoadWriteAndRemoveTags()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var file = CopyOfData(folder, "wma-mono-8k.wma");
            var cache = Path.Combine(folder, "cache.id32");
            var source = NewFile();
            source.LoadFile(file);
            Assert.Equal(AudioFileTypes.Wma, source.ActiveFileType);
            Assert.Equal("Tiny Title", source.Title);
            Assert.Equal("Tiny Artist", source.Artist);
            Assert.Equal(8000, source.GetAudioProperties.SampleRate);

            source.CopyActiveTagTypeToId3V2();
            source.SetTitle("New Title");
            source.SaveId3V2CacheAsFile(cache, true);
            source.WriteTagsToFile(file, cache, string.Empty, string.Empty);

            var result = NewFile();
            result.LoadFile(file);
            Assert.Equal("New Title", result.Title);
            Assert.Equal("Tiny Artist", result.Artist);

            result.RemoveSpecificTags(file, [TagDeleteTypes.Wma]);

            var cleared = NewFile();
            cleared.LoadFile(file);
            Assert.Equal(string.Empty, cleared.Title);
            Assert.Equal(string.Empty, cleared.Artist);
            Assert.Equal(AudioFileTypes.Wma, cleared.ActiveFileType);
            Assert.Equal(8000, cleared.GetAudioProperties.SampleRate);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void MusepackAndMonkeysAudioLoadWithTheirAudioProperties()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var mpc = NewFile();
            mpc.LoadFile(CopyOfData(folder, "mpc-sv8-mono-32k.mpc"));
            Assert.Equal(AudioFileTypes.Musepack, mpc.ActiveFileType);
            Assert.Equal(32000, mpc.GetAudioProperties.SampleRate);
            Assert.Equal(1, mpc.GetAudioProperties.Duration);
            Assert.Equal(21, mpc.GetAudioProperties.Bitrate);

            var apeFile = Path.Combine(folder, "test.ape");
            File.WriteAllBytes(apeFile, MonkeyAudioFileTests.MonkeyBytes(0));
            var ape = NewFile();
            ape.LoadFile(apeFile);
            Assert.Equal(AudioFileTypes.Ape5, ape.ActiveFileType);
            Assert.Equal(8000, ape.GetAudioProperties.SampleRate);
            Assert.Equal(10, ape.GetAudioProperties.Duration);
            Assert.Equal(16, ape.GetAudioProperties.Bitrate);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
