/*
 * The Vorbis key mapping: for each tag property, the list of comment keys that VorbisTag and
 * OggAudioFileNet look up, in order. A new instance holds the defaults; VorbisFrameManager can
 * replace it from a JSON file and write it back. Keys are upper case and looked up exactly.
 */
namespace ZalreLia.TagFormats.Vorbis
{
    /// <summary>
    /// Key lists for every Vorbis tag property. The first key of each default list is the one the
    /// setters write; the keys after it are read as fallbacks (older H2_ keys and other common
    /// names). A getter returns the first key present, even when its value is empty.
    /// </summary>
    public class VorbisFrameConverter
    {
        /// <summary>
        /// Starts with the default key lists, since nothing is required to call
        /// VorbisFrameManager.Init before the tags are read.
        /// </summary>
        public VorbisFrameConverter()
        {
            // Runs in the constructor so that every list is non-null from the start. Without it
            // each property would begin as null, and Clear would throw a NullReferenceException on
            // its first line.
            InitDefaults();
        }

        /// <summary>
        /// Every list property has a public setter, so a caller can swap in another instance. Clear
        /// then works on whatever instance is held at the time.
        /// </summary>
        public List<string> AccurateRipIdList { get; set; }

        public List<string> AcoustIdFingerprintList { get; set; }

        public List<string> AcoustIdList { get; set; }

        /// <summary>
        /// By default this list holds three keys in this order: ALBUMARTIST, ALBUM ARTIST (with a
        /// space) and H2_ALBUM_ARTIST. A key may contain spaces.
        /// </summary>
        public List<string> AlbumArtistList { get; set; }

        public List<string> AlbumArtistSortOrderList { get; set; }

        public List<string> AlbumList { get; set; }

        public List<string> AlbumSortOrderList { get; set; }

        public List<string> AlbumSubtitleList { get; set; }

        public List<string> AlbumVersionList { get; set; }

        public List<string> ArtistList { get; set; }

        public List<string> ArtistSortOrderList { get; set; }

        public List<string> ArtistUrlList { get; set; }

        public List<string> AudioFileUrlList { get; set; }

        public List<string> BandOrchestraList { get; set; }

        public List<string> BiographyList { get; set; }

        public List<string> BpmList { get; set; }

        public List<string> CatalogNumberList { get; set; }

        public List<string> CdList { get; set; }

        public List<string> CdSubtiteList { get; set; }

        public List<string> CommentList { get; set; }

        public List<string> CommercialUrlList { get; set; }

        public List<string> ComposerList { get; set; }

        public List<string> ConductorList { get; set; }

        public List<string> ContentGroupDescriptionList { get; set; }

        public List<string> CopyrightList { get; set; }

        /// <summary>
        /// Custom1List to Custom5List default to two keys each, the second with an H2_ prefix.
        /// Custom6List to Custom10List default to a single key.
        /// </summary>
        public List<string> Custom1List { get; set; }

        public List<string> Custom2List { get; set; }

        public List<string> Custom3List { get; set; }

        public List<string> Custom4List { get; set; }

        public List<string> Custom5List { get; set; }

        public List<string> Custom6List { get; set; }

        public List<string> Custom7List { get; set; }

        public List<string> Custom8List { get; set; }

        public List<string> Custom9List { get; set; }

        public List<string> Custom10List { get; set; }

        /// <summary>
        /// The identifier lists (MusicBrainz, Discogs, AcoustId, AccurateRip and PUID) each default
        /// to one key, with no H2_ or other fallback.
        /// </summary>
        public List<string> DiscogsArtistIdList { get; set; }

        public List<string> DiscogsReleaseIdList { get; set; }

        public List<string> EncodedByList { get; set; }

        public List<string> GenreList { get; set; }

        public List<string> InitialKeyList { get; set; }

        /// <summary>
        /// InvolvedPeoplesList falls back to H2_TIPL, and MusicianCreditsList falls back to
        /// H2_TMCL.
        /// </summary>
        public List<string> InvolvedPeoplesList { get; set; }

        public List<string> IsrcList { get; set; }

        public List<string> LanguageList { get; set; }

        public List<string> LyricistList { get; set; }

        public List<string> LyricsList { get; set; }

        public List<string> MbAlbumIdList { get; set; }

        public List<string> MbArtistIdList { get; set; }

        /// <summary>
        /// The default key is MUSICBRAINZ_TRACKID, although the property says recording.
        /// </summary>
        public List<string> MbRecordingIdList { get; set; }

        public List<string> MediaList { get; set; }

        public List<string> MoodList { get; set; }

        /// <summary>
        /// Its default list holds only H2_MULTIPLE_ARTISTS, and SubtracksList holds only
        /// H2_SUBTRACKS. For these two lists the first and only key is an H2_ name.
        /// </summary>
        public List<string> MultipleArtistList { get; set; }

        public List<string> MusicianCreditsList { get; set; }

        public List<string> ObscureList { get; set; }

        public List<string> OriginalArtistList { get; set; }

        public List<string> OriginalFilenameList { get; set; }

        public List<string> OriginalLyricistList { get; set; }

        public List<string> OriginalRecordingDateList { get; set; }

        public List<string> OriginalTitleList { get; set; }

        public List<string> OwnerList { get; set; }

        public List<string> PartOfSeriesList { get; set; }

        public List<string> PreferenceList { get; set; }

        public List<string> ProducedNoticeList { get; set; }

        /// <summary>
        /// The fallback here is ORGANIZATION rather than an H2_ key.
        /// </summary>
        public List<string> PublisherList { get; set; }

        public List<string> PublisherUrlList { get; set; }

        public List<string> PuidList { get; set; }

        public List<string> QualityList { get; set; }

        public List<string> RadioStationUrlList { get; set; }

        /// <summary>
        /// Defaults to DATE alone. ReleaseDateList and OriginalRecordingDateList use RELEASEYEAR
        /// and ORIGYEAR, each with an H2_ fallback.
        /// </summary>
        public List<string> RecordingDateList { get; set; }

        public List<string> ReleaseDateList { get; set; }

        public List<string> ReleaseTypeList { get; set; }

        public List<string> RemixList { get; set; }

        public List<string> SituationList { get; set; }

        public List<string> SoftwareSettingsList { get; set; }

        public List<string> StudioList { get; set; }

        public List<string> SubtitleList { get; set; }

        public List<string> SubtracksList { get; set; }

        public List<string> TaggingTimeList { get; set; }

        public List<string> TemperatureList { get; set; }

        public List<string> TempoList { get; set; }

        public List<string> TitleList { get; set; }

        public List<string> TitleSortOrderList { get; set; }

        /// <summary>
        /// TRACKNUMBER alone by default; CdList likewise holds only DISCNUMBER.
        /// </summary>
        public List<string> TrackNumberList { get; set; }

        /// <summary>
        /// Replaces every list with its default keys.
        /// </summary>
        public void InitDefaults()
        {
            // Each collection expression builds a new List<string>. Code that took a reference to
            // a list before this call still sees the old keys, whereas Clear empties the lists in
            // place.
            AccurateRipIdList = ["ACCURATERIPDISCID"];
            AcoustIdFingerprintList = ["ACOUSTID_FINGERPRINT"];
            AcoustIdList = ["ACOUSTID_ID"];
            AlbumArtistList = ["ALBUMARTIST", "ALBUM ARTIST", "H2_ALBUM_ARTIST"];
            AlbumArtistSortOrderList = ["ALBUMARTISTSORT"];
            AlbumList = ["ALBUM"];
            // The sort-order lists differ: AlbumSortOrderList, ArtistSortOrderList and
            // TitleSortOrderList have H2_ASO, H2_ARSO and H2_TSO fallbacks, but
            // AlbumArtistSortOrderList has only ALBUMARTISTSORT.
            AlbumSortOrderList = ["ALBUMSORTORDER", "H2_ASO"];
            AlbumSubtitleList = ["ALBUMSUBTITLE", "H2_ALBUM_SUBTITLE"];
            AlbumVersionList = ["ALBUMVERSION"];
            ArtistList = ["ARTIST"];
            ArtistSortOrderList = ["ARTISTSORT", "H2_ARSO"];
            ArtistUrlList = ["AUTHORURL", "H2_ARTIST_URL"];
            AudioFileUrlList = ["AUDIOFILEURL", "H2_AUDIO_FILE_URL"];
            BandOrchestraList = ["ENSEMBLE", "H2_BAND_ORCH"];
            BiographyList = ["BIOGRAPHY", "H2_BIO"];
            BpmList = ["BPM"];
            // Three keys, with LABELNO first and CATALOG NUMBER, which contains a space, second.
            CatalogNumberList = ["LABELNO", "CATALOG NUMBER", "H2_CATALOG_NUMBER"];
            CdList = ["DISCNUMBER"];
            CdSubtiteList = ["CD_SUBTITLE"];
            CommentList = ["COMMENT"];
            CommercialUrlList = ["COMMERCIALURL", "H2_COMMERCIAL_URL"];
            ComposerList = ["COMPOSER", "H2_COMP"];
            ConductorList = ["CONDUCTOR", "H2_CONDUCTOR"];
            ContentGroupDescriptionList = ["CONTENTGROUPDESCRIPTION", "CONTENCTGROUPDESCRIPTION", "H2_CONTENTGROUPDESCRIPTION"];
            CopyrightList = ["COPYRIGHT"];
            // The H2_ fallback follows the plain key. A list read in order therefore reaches
            // H2_CUSTOM_1 only when CUSTOM_1 is absent.
            Custom1List = ["CUSTOM_1", "H2_CUSTOM_1"];
            Custom2List = ["CUSTOM_2", "H2_CUSTOM_2"];
            Custom3List = ["CUSTOM_3", "H2_CUSTOM_3"];
            Custom4List = ["CUSTOM_4", "H2_CUSTOM_4"];
            Custom5List = ["CUSTOM_5", "H2_CUSTOM_5"];
            Custom6List = ["CUSTOM_6"];
            Custom7List = ["CUSTOM_7"];
            Custom8List = ["CUSTOM_8"];
            Custom9List = ["CUSTOM_9"];
            Custom10List = ["CUSTOM_10"];
            DiscogsArtistIdList = ["DISCOGS_ARTISTID"];
            DiscogsReleaseIdList = ["DISCOGS_RELEASEID"];
            // The hyphen is part of the key ENCODED-BY, and the fallback H2_ENCODEDBY has none.
            EncodedByList = ["ENCODED-BY", "H2_ENCODEDBY"];
            GenreList = ["GENRE"];
            InitialKeyList = ["INITIALKEY"];
            InvolvedPeoplesList = ["INVOLVEDPEOPLES", "H2_TIPL"];
            IsrcList = ["ISRC", "H2_ISRC"];
            LanguageList = ["LANGUAGE", "H2_LANGUAGE"];
            LyricistList = ["LYRICIST", "H2_LYRICIST"];
            LyricsList = ["LYRICS", "H2_LYRICS"];
            MbAlbumIdList = ["MUSICBRAINZ_ALBUMID"];
            MbArtistIdList = ["MUSICBRAINZ_ARTISTID"];
            MbRecordingIdList = ["MUSICBRAINZ_TRACKID"];
            // Media maps to SOURCEMEDIA first, with H2_MEDIA as its fallback.
            MediaList = ["SOURCEMEDIA", "H2_MEDIA"];
            MoodList = ["MOOD", "H2_MOOD"];
            MultipleArtistList = ["H2_MULTIPLE_ARTISTS"];
            MusicianCreditsList = ["MUSICIANCREDITS", "H2_TMCL"];
            ObscureList = ["OBSCURE", "H2_OBSCURE"];
            OriginalArtistList = ["ORIGINALARTIST", "H2_ORIGINAL_ARTIST"];
            OriginalFilenameList = ["ORIGINALFILENAME", "H2_ORIGINAL_FILENAME"];
            OriginalLyricistList = ["ORIGINALLYRICIST", "H2_ORIGINAL_LYRICIST"];
            // The original recording date is keyed by ORIGYEAR, even though the value is a date.
            OriginalRecordingDateList = ["ORIGYEAR", "H2_ORIGINAL_DATE"];
            OriginalTitleList = ["ORIGINALTITLE", "H2_ORIGINAL_TITLE"];
            OwnerList = ["FILEOWNER", "H2_FILEOWNER"];
            PartOfSeriesList = ["PART_OF_SERIES", "H2_PART_OF_SERIES"];
            PreferenceList = ["PREFERENCE", "H2_PREFERENCE"];
            ProducedNoticeList = ["PRODUCEDNOTICE", "H2_PRODUCEDNOTICE"];
            PublisherList = ["PUBLISHER", "ORGANIZATION"];
            PublisherUrlList = ["PUBLISHERURL", "H2_PUBLISHERURL"];
            PuidList = ["MUSICIP_PUID"];
            QualityList = ["QUALITY", "H2_QUALITY"];
            RadioStationUrlList = ["RADIOSTATIONURL", "H2_RADIOSTATIONURL"];
            RecordingDateList = ["DATE"];
            ReleaseDateList = ["RELEASEYEAR", "H2_RELEASE_YEAR"];
            ReleaseTypeList = ["RELEASE_TYPE", "H2_RELEASE_TYPE"];
            // The second entry, despite its commas and spaces, is one key, because those commas
            // lie inside the string literal; the list has two entries.
            RemixList = ["REMIXEDBY", "INTERPRETED, REMIXED, OR OTHERWISE MODIFIED BY"];
            SituationList = ["SITUATION", "H2_SITUATION"];
            // Software settings map to ENCODING, not to a key named after the property.
            SoftwareSettingsList = ["ENCODING", "H2_SOFTWARE_SETTINGS"];
            // Studio maps to LOCATION alone.
            StudioList = ["LOCATION"];
            SubtitleList = ["SUBTITLE", "H2_SUBTITLE"];
            SubtracksList = ["H2_SUBTRACKS"];
            TaggingTimeList = ["TAGGING_TIME", "H2_TAGGING_TIME"];
            TemperatureList = ["TEMPERATURE"];
            TempoList = ["TEMPO", "H2_TEMPO"];
            TitleList = ["TITLE"];
            TitleSortOrderList = ["TITLESORTORDER", "H2_TSO"];
            // This is the last assignment. A list property added later needs a line here and one
            // in Clear; otherwise it stays null after construction, and Clear would throw on it.
            TrackNumberList = ["TRACKNUMBER"];
        }

        /// <summary>
        /// Empties every list, so no key is looked up until the lists are filled again.
        /// </summary>
        public void Clear()
        {
            // Empties the current instances in place, so any code holding a reference to one of
            // these lists sees it empty too. If a setter has assigned null to any list, the call
            // throws at that list and leaves the lists after it untouched.
            AccurateRipIdList.Clear();
            AcoustIdFingerprintList.Clear();
            AcoustIdList.Clear();
            AlbumArtistList.Clear();
            AlbumArtistSortOrderList.Clear();
            AlbumList.Clear();
            AlbumSortOrderList.Clear();
            AlbumSubtitleList.Clear();
            AlbumVersionList.Clear();
            ArtistList.Clear();
            ArtistSortOrderList.Clear();
            ArtistUrlList.Clear();
            AudioFileUrlList.Clear();
            BandOrchestraList.Clear();
            BiographyList.Clear();
            BpmList.Clear();
            CatalogNumberList.Clear();
            CdList.Clear();
            CdSubtiteList.Clear();
            CommentList.Clear();
            CommercialUrlList.Clear();
            ComposerList.Clear();
            ConductorList.Clear();
            ContentGroupDescriptionList.Clear();
            CopyrightList.Clear();
            // Custom1List to Custom10List are cleared one by one; a list left out of this method
            // would keep its keys after Clear.
            Custom1List.Clear();
            Custom2List.Clear();
            Custom3List.Clear();
            Custom4List.Clear();
            Custom5List.Clear();
            Custom6List.Clear();
            Custom7List.Clear();
            Custom8List.Clear();
            Custom9List.Clear();
            Custom10List.Clear();
            DiscogsArtistIdList.Clear();
            DiscogsReleaseIdList.Clear();
            EncodedByList.Clear();
            GenreList.Clear();
            InitialKeyList.Clear();
            InvolvedPeoplesList.Clear();
            IsrcList.Clear();
            LanguageList.Clear();
            LyricistList.Clear();
            LyricsList.Clear();
            MbAlbumIdList.Clear();
            MbArtistIdList.Clear();
            MbRecordingIdList.Clear();
            MediaList.Clear();
            MoodList.Clear();
            // MultipleArtistList and SubtracksList lose their only key here, like every other
            // list.
            MultipleArtistList.Clear();
            MusicianCreditsList.Clear();
            ObscureList.Clear();
            OriginalArtistList.Clear();
            OriginalFilenameList.Clear();
            OriginalLyricistList.Clear();
            OriginalRecordingDateList.Clear();
            OriginalTitleList.Clear();
            OwnerList.Clear();
            PartOfSeriesList.Clear();
            PreferenceList.Clear();
            ProducedNoticeList.Clear();
            PublisherList.Clear();
            PublisherUrlList.Clear();
            PuidList.Clear();
            QualityList.Clear();
            RadioStationUrlList.Clear();
            RecordingDateList.Clear();
            ReleaseDateList.Clear();
            ReleaseTypeList.Clear();
            RemixList.Clear();
            SituationList.Clear();
            SoftwareSettingsList.Clear();
            StudioList.Clear();
            SubtitleList.Clear();
            SubtracksList.Clear();
            TaggingTimeList.Clear();
            TemperatureList.Clear();
            TempoList.Clear();
            TitleList.Clear();
            TitleSortOrderList.Clear();
            // Ends the clearing. Because InitDefaults assigns new instances rather than refilling
            // these, calling it afterwards restores the defaults while older references keep
            // pointing at the emptied lists.
            TrackNumberList.Clear();
        }
    }
}
