/*
 * Every tag field as it is written to a tag, one setter per field of ITagPropertyGetter (the CD
 * and track pairs each as one ImTrackNumber). An empty text removes the field.
 */
using System.Collections.Generic;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.Abstractions.Interfaces;

/// <summary>
/// The fields with structure take the library's own types rather than text: ImTrackNumber for CD
/// and track, ImDate for the four dates, and enums for quality and release type. A caller holding
/// tag text parses it first, with the Populate methods of ImTrackNumber and ImDate.
/// </summary>
public interface ITagPropertySetter
{
    void SetAccurateRipId(string value);
    void SetAcoustId(string value);
    void SetAcoustIdFingerprint(string value);
    void SetAlbum(string value);
    void SetAlbumArtist(string value);
    void SetAlbumArtistSortOrder(string value);
    void SetAlbumSortOrder(string value);
    void SetAlbumSubtitle(string value);
    void SetAlbumversion(string value);
    void SetArtist(string value);
    void SetArtistSortOrder(string value);
    void SetArtistUrl(string value);
    void SetAudioFileUrl(string value);
    void SetBandOrchestra(string value);
    void SetBiography(string value);
    void SetBpm(string value);
    void SetCatalogNumber(string value);
    void SetCdSubtitle(string value);
    void SetComment(string value);
    void SetCommercialUrl(string value);
    void SetComposer(string value);
    void SetConductor(string value);
    void SetContentGroupDescription(string value);
    void SetCopyright(string value);
    void SetCustomTagField1(string value);
    void SetCustomTagField2(string value);
    void SetCustomTagField3(string value);
    void SetCustomTagField4(string value);
    void SetCustomTagField5(string value);
    void SetCustomTagField6(string value);
    void SetCustomTagField7(string value);
    void SetCustomTagField8(string value);
    void SetCustomTagField9(string value);
    void SetCustomTagField10(string value);
    void SetDiscogsArtistId(string value);
    void SetDiscogsReleaseId(string value);
    void SetEncodedBy(string value);
    void SetGenre(string value);
    void SetIsrc(string value);
    void SetInitialKey(string value);
    void SetInvolvedPeoples(string value);
    void SetLanguage(string value);
    void SetLyricist(string value);
    void SetLyrics(string value);
    void SetMedia(string value);
    void SetMood(string value);
    void SetMultipleArtists(string value);
    void SetMusicBrainzAlbumId(string value);
    void SetMusicBrainzArtistId(string value);
    void SetMusicBrainzRecordingId(string value);
    void SetMusicianCreditsList(string value);
    void SetOriginalArtist(string value);
    void SetOriginalFilename(string value);
    void SetOriginalLyricist(string value);
    void SetOriginalTitle(string value);
    void SetOwner(string value);
    void SetPartOfSeries(string value);
    void SetPreference(string value);
    void SetProducedNotice(string value);
    void SetPublisher(string value);
    void SetPublisherUrl(string value);
    void SetPuid(string value);
    void SetRadioStationUrl(string value);
    void SetRemix(string value);
    void SetSituation(string value);
    void SetSoftwareSettings(string value);
    void SetStudio(string value);
    void SetSubtitle(string value);
    void SetSubtracks(string value);
    void SetTempo(string value);
    void SetTitle(string value);
    void SetTitleSortOrder(string value);
    /// <summary>
    /// ImTrackNumber uses -1 for an absent part, and Populate of empty text sets both parts to -1.
    /// ContentAsString turns a Current of 0 or below into empty text, so such a value carries no
    /// number.
    /// </summary>
    void SetCd(ImTrackNumber cd);
    void SetTrack(ImTrackNumber track);
    void SetObscure(int obscure);
    /// <summary>
    /// ImDate.IsEmpty is true when Year is 0 or below, as in default(ImDate). Populate keeps only
    /// the parts before the first one that is not a number, so "2004-xx" gives Year 2004 with every
    /// other part 0.
    /// </summary>
    void SetOriginalRecordingDate(ImDate date);
    void SetRecordingDate(ImDate date);
    void SetReleaseDate(ImDate date);
    void SetTaggingTime(ImDate date);
    /// <summary>
    /// Each frame's PictureType is an ID3v2 APIC number from 0 to 20. The same number indexes the
    /// APEv2 item keys in PictureTagTypes.PictureTypes.
    /// </summary>
    void SetPictures(List<ImPictureFrame> pictures);
    /// <summary>
    /// The lower-case TrackQuality names share values with the display names, so awesome and
    /// Excellent are both 1. NotSet, Unspecified and unknown are all 0.
    /// </summary>
    void SetQuality(TrackQuality quality);
    /// <summary>
    /// Ratings arrive as POPM frames, each keyed by an e-mail. IUserManager ties a user to such
    /// e-mails through UserName and Mappings.
    /// </summary>
    void SetRating(IEnumerable<IId3V2POPMFrame> ratings);
    /// <summary>
    /// The value is stored as its decimal number; NotSet and Unspecified are both 0.
    /// </summary>
    void SetReleaseType(ReleaseTypes releaseType);
    void SetTemperature(float temperature);
}
