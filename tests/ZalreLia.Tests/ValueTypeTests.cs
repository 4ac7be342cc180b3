/*
 * The library's own value types and picture-name helpers: how dates and track numbers are read from
 * and written to tag text, how picture types map to APEv2 item keys, and how a picture is saved.
 */
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;

namespace ZalreLia.Tests;

/// <summary>
/// Each test builds a value directly, calls one library method, and checks the text or fields it
/// produces, so no tag file is involved.
/// </summary>
public class ValueTypeTests
{
    /// <summary>
    /// Cases with a part that cannot be read keep only what comes before it: "2004-xx-06" saves as
    /// the bare year, and text with no readable year saves as "".
    /// </summary>
    [Theory]
    [InlineData("2004", "2004")]
    [InlineData("2004-05-06", "2004-05-06")]
    [InlineData("2004-05-06T07:08:09", "2004-05-06T07:08:09")]
    [InlineData("2004-xx-06", "2004")]
    [InlineData("unknown", "")]
    [InlineData("", "")]
    public void DateTextIsReadAndWrittenBackInTheTagForms(string text, string saved)
    {
        // Populate is called on this local value and changes it in place.
        var date = default(ImDate);
        date.Populate(text);

        Assert.Equal(saved, ValviDexHelpers.GetDateTimeStringForSave(date));
        // The date counts as empty exactly when nothing would be saved for it.
        Assert.Equal(saved.Length == 0, date.IsEmpty);
    }

    [Fact]
    public void PopulateReplacesAnEarlierDateAndAssignDropsTheTime()
    {
        var date = default(ImDate);
        date.Populate("2004-05-06T07:08:09");
        // Assigning the date's own year, month and day is expected to drop the time, so
        // "2004-05-06T07:08:09" saves as "2004-05-06".
        date.Assign(date.Year, date.Month, date.Day);
        Assert.Equal("2004-05-06", ValviDexHelpers.GetDateTimeStringForSave(date));

        // A year-only text must reset month and day to 0 rather than keep 05 and 06 from the
        // earlier date.
        date.Populate("1999");
        Assert.Equal((1999, 0, 0), (date.Year, date.Month, date.Day));
    }

    /// <summary>
    /// -1 marks a part that is absent and 0 a part that is present but not a number: " 7 " is
    /// trimmed and has no total, while "x/5" gives current 0 and total 5.
    /// </summary>
    [Theory]
    [InlineData("3/12", 3, 12)]
    [InlineData(" 7 ", 7, -1)]
    [InlineData("x/5", 0, 5)]
    [InlineData("", -1, -1)]
    public void TrackNumberTextIsSplitIntoCurrentAndTotal(string text, int current, int total)
    {
        var track = new ImTrackNumber();
        track.Populate(text);

        Assert.Equal((current, total), (track.Current, track.Total));
    }

    /// <summary>
    /// Padding widens the current number to the digit count of the total: 3 of 12 gives "03", and
    /// 12 of 120 gives "012". A current of 0 gives "" even when a total is set.
    /// </summary>
    [Theory]
    [InlineData(3, 12, false, "3/12")]
    [InlineData(3, -1, false, "3")]
    [InlineData(3, 12, true, "03/12")]
    [InlineData(12, 120, true, "012/120")]
    [InlineData(0, 12, true, "")]
    public void TrackNumberTextHasTheTotalOnlyWhenThereIsOne(int current, int total, bool pad, string expected)
    {
        var track = new ImTrackNumber { Current = current, Total = total };

        Assert.Equal(expected, track.ContentAsString(new TestSettings { PadTrackNumbersWithZeros = pad }));
        // A null settings object is checked only against the unpadded cases, because it is
        // expected to behave as padding switched off.
        if (!pad)
        {
            Assert.Equal(expected, track.ContentAsString(null));
        }
    }

    [Fact]
    public void PictureTypesMapToApeItemKeysAndBack()
    {
        Assert.Equal("Cover Art (Front)", ImPictureTypes.FrontCover.PictureTypeDisplayName());
        Assert.Equal("Cover Art (Publisher Logo)", TagHelpers.PictureTypeDisplayName(ImPictureTypes.PublisherLogo));
        // Every enum value must map to a key and come back as the same value.
        foreach (var type in Enum.GetValues<ImPictureTypes>())
        {
            var key = type.PictureTypeDisplayName();
            // The key is upper-cased before it is parsed, so the lookup is expected to ignore
            // case.
            Assert.Equal(type, key.ToUpperInvariant().GetPictureTypeFromString());
            Assert.True(ValviDexHelpers.IsPicture(key));
        }

        // An unknown name in the same "Cover Art (...)" form falls back to Other.
        Assert.Equal(ImPictureTypes.Other, "Cover Art (Nothing)".GetPictureTypeFromString());
        Assert.False(ValviDexHelpers.IsPicture("Artist"));
    }

    [Theory]
    [InlineData("image/png", ".png")]
    [InlineData("image/jpeg", ".jpg")]
    [InlineData("image/bitmap", ".bmp")]
    public void SavedPictureGetsTheExtensionOfItsMimeType(string mime, string extension)
    {
        var picture = new ImPictureFrame { Data = [1, 2, 3], MIMEType = mime };
        // The path has no extension, so SaveToFile is expected to append the one that matches the
        // MIME type.
        var named = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        // An empty path is expected to write the file into the temp folder under a generated name.
        var inTemp = picture.SaveToFile(string.Empty);
        var atPath = picture.SaveToFile(named);
        try
        {
            // GetDirectoryName drops the trailing separator that GetTempPath keeps, so it is added
            // back before the two are compared.
            Assert.Equal(Path.GetTempPath(), Path.GetDirectoryName(inTemp) + Path.DirectorySeparatorChar);
            Assert.Equal(extension, Path.GetExtension(inTemp));
            Assert.Equal(named + extension, atPath);
            // LocalFile is expected to hold the path of the most recent save, which is the named
            // file because it was saved second.
            Assert.Equal(atPath, picture.LocalFile);
            Assert.Equal(picture.Data, File.ReadAllBytes(atPath));
        }
        finally
        {
            // The finally block deletes both files even when an assertion fails.
            File.Delete(inTemp);
            File.Delete(atPath);
        }
    }
}

/// <summary>
/// Settings as the host supplies them; only what a test sets differs from the defaults.
/// </summary>
internal class TestSettings : IIMTagSettings
{
    public string ActiveAudioFile { get; set; }
    public int ActiveUserId { get; set; }
    public string ActiveUserName { get; set; }
    public bool ApplyUnmatchedRating { get; set; }
    public bool ClearId3v1 { get; set; }
    public bool ConvertTdrcToTyer { get; set; }
    public bool DoNotClearApeTagsWhenSavingId3v2 { get; set; }
    public bool FallbackYear { get; set; }
    public bool ForceClearSubtracks { get; set; }
    public bool ForceClearWaveIntergerTags { get; set; }
    /// <summary>
    /// Only this setting starts at a value other than the language default.
    /// </summary>
    public int ForceRatingUserId { get; set; } = -1;
    public bool ForceSaveGainTags { get; set; }
    public bool IsDefaultUser { get; set; }
    public bool OverrideReadOnlyAttributeOnSave { get; set; }
    public bool PadTrackNumbersWithZeros { get; set; }
    public bool ReadAlbumArtistFromTPE2 { get; set; }
    public Dictionary<ReleaseTypes, string> ReleaseTypeMapper { get; set; }
    public bool RemoveExistingVorbisFieldsOnSave { get; set; }
    public bool SaveBpmAsInt { get; set; }
    public bool SaveInCompatibleID3v2Mode { get; set; }
    public bool SaveTaggingTime { get; set; }
    public bool StoreITunesTags { get; set; }
    public bool UpdateFileTimeOnSave { get; set; }
    public IUserManager UserManager { get; set; }
}
