/*
 * Writing an M4A tag the way the converter does: load the file, copy its tag into the ID3v2 cache,
 * change a field, save the cache as a file and write it back with WriteTagsToFile, which replaces
 * the meta atom, resizes its ancestors and, when moov comes before mdat, shifts the chunk offsets.
 * The test project compiles this file only once ImGeneralHelper is part of the library build.
 */
using System.Collections.Generic;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.M4A;
using ZalreLia.Helpers;

namespace ZalreLia.Tests;

public class M4AWriteTests
{
    private sealed class Settings : IIMTagSettings
    {
        public string ActiveAudioFile { get; set; }
        public int ActiveUserId => 0;
        public string ActiveUserName => string.Empty;
        public bool ApplyUnmatchedRating => false;
        public bool ClearId3v1 => false;
        public bool ConvertTdrcToTyer => false;
        public bool DoNotClearApeTagsWhenSavingId3v2 => false;
        public bool FallbackYear => false;
        public bool ForceClearSubtracks => false;
        public bool ForceClearWaveIntergerTags => false;
        public int ForceRatingUserId => -1;
        public bool ForceSaveGainTags => false;
        public bool IsDefaultUser => true;
        public bool OverrideReadOnlyAttributeOnSave => false;
        public bool PadTrackNumbersWithZeros => false;
        public bool ReadAlbumArtistFromTPE2 => false;
        public Dictionary<ReleaseTypes, string> ReleaseTypeMapper => new();
        public bool RemoveExistingVorbisFieldsOnSave => false;
        public bool SaveBpmAsInt => false;
        public bool SaveInCompatibleID3v2Mode => false;
        public bool SaveTaggingTime => false;
        public bool StoreITunesTags => false;
        public bool UpdateFileTimeOnSave => true;
        public IUserManager UserManager => null;
    }

    [Theory]
    [InlineData("m4a-moov-first.m4a")]
    [InlineData("m4a-moov-last.m4a")]
    public void WriteTagsToFileReplacesTheTagAndKeepsTheAudioInPlace(string name)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var file = Path.Combine(folder, name);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", name), file);
        var cache = Path.Combine(folder, "cache.id32");
        var settings = new Settings();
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
