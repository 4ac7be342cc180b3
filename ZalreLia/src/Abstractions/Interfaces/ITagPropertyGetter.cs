/*
 * Every tag field as it is read from a tag. Text fields are empty (or null) when absent; number
 * fields are -1 or 0 when absent.
 */
using System.Collections.Generic;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.Abstractions.Interfaces;

public interface ITagPropertyGetter
{
    string AccurateRipId { get; }
    string AcoustId { get; }
    string AcoustIdFingerprint { get; }
    string Album { get; }
    string AlbumArtist { get; }
    string AlbumArtistSortOrder { get; }
    string AlbumSortOrder { get; }
    string AlbumSubtitle { get; }
    string Albumversion { get; }
    string Artist { get; }
    string ArtistSortOrder { get; }
    string ArtistUrl { get; }
    string AudioFileUrl { get; }
    string BandOrchestra { get; }
    string Biography { get; }
    string Bpm { get; }
    string CatalogNumber { get; }
    string CdSubtitle { get; }
    string Comment { get; }
    string CommercialUrl { get; }
    string Composer { get; }
    string Conductor { get; }
    string ContentGroupDescription { get; }
    string Copyright { get; }
    /// <summary>
    /// Numbered to match ICustomFieldMapper, so CustomTagField3 is the field whose user-given name
    /// is CustomFieldMap3.
    /// </summary>
    string CustomTagField1 { get; }
    string CustomTagField2 { get; }
    string CustomTagField3 { get; }
    string CustomTagField4 { get; }
    string CustomTagField5 { get; }
    string CustomTagField6 { get; }
    string CustomTagField7 { get; }
    string CustomTagField8 { get; }
    string CustomTagField9 { get; }
    string CustomTagField10 { get; }
    string DiscogsArtistId { get; }
    string DiscogsReleaseId { get; }
    string EncodedBy { get; }
    string Genre { get; }
    string ISRC { get; }
    string InitialKey { get; }
    string InvolvedPeoples { get; }
    string Language { get; }
    string Lyricist { get; }
    string Lyrics { get; }
    string Media { get; }
    string Mood { get; }
    string MultipleArtists { get; }
    string MusicBrainzAlbumId { get; }
    string MusicBrainzArtistId { get; }
    string MusicBrainzRecordingId { get; }
    string MusicianCreditsList { get; }
    string OriginalArtist { get; }
    string OriginalFilename { get; }
    string OriginalLyricist { get; }
    string OriginalTitle { get; }
    string Owner { get; }
    string PartOfSeries { get; }
    string Preference { get; }
    string ProducedNotice { get; }
    string Publisher { get; }
    string PublisherUrl { get; }
    string Puid { get; }
    string RadioStationUrl { get; }
    string Remix { get; }
    string Situation { get; }
    string SoftwareSettings { get; }
    string Studio { get; }
    string Subtitle { get; }
    string Subtracks { get; }
    string Tempo { get; }
    string Title { get; }
    string TitleSortOrder { get; }
    int CurrentCd { get; }
    int CurrentTrack { get; }
    int Obscure { get; }
    int Rating { get; }
    int TotalCds { get; }
    int TotalTracks { get; }
    /// <summary>
    /// Check IsEmpty (Year at or below 0) before using a date. A partial date such as "2004-05"
    /// read by ImDate.Populate has Year 2004, Month 5, and Day through Seconds 0.
    /// </summary>
    ImDate OriginalRecordingDate { get; }
    ImDate RecordingDate { get; }
    ImDate ReleaseDate { get; }
    ImDate TaggingTime { get; }
    /// <summary>
    /// TagHelpers.PictureTypeDisplayName turns each picture's PictureType into its name, and gives
    /// the name of Other for a value past the end of the name table.
    /// </summary>
    List<ImPictureFrame> Pictures { get; }
    /// <summary>
    /// Each entry pairs a rater's e-mail with a rating byte. The IUserManager users and their
    /// Mappings decide which e-mails belong to which user.
    /// </summary>
    IEnumerable<IId3V2POPMFrame> Ratings { get; }
    /// <summary>
    /// NotSet and Unspecified share the value 0, so ToString on an unset release type may print
    /// either name. Compare values, not names.
    /// </summary>
    ReleaseTypes ReleaseType { get; }
    /// <summary>
    /// Each display name shares its value with a lower-case word, so ToString may give either name,
    /// e.g. 1 as Excellent or awesome. Compare values, not names.
    /// </summary>
    TrackQuality Quality { get; }
    float Temperature { get; }
}
