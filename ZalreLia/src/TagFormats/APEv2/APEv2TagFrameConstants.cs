/*
 * Defines the exact key strings for current APE items as compile-time constants. The values mix
 * forms: most are bare words, some keep an "H2_" prefix, some contain spaces or a slash, and the
 * gain keys are upper case, so each string must be matched exactly as written. APEv2TextFrame
 * relies on several of these values, some through constant references and some through identical
 * literals.
 */
namespace ZalreLia.TagFormats.APEv2
{
    public class APEv2TagFrameConstants
    {
        public const string TITLE = "Title";
        public const string SUBTITLE = "Subtitle";
        public const string ARTIST = "Artist";
        public const string ALBUM = "Album";
        public const string PUBLISHER = "Publisher";
        public const string CONDUCTOR = "Conductor";
        public const string TRACK = "Track";
        public const string COMPOSER = "Composer";
        public const string COMMENT = "Comment";
        public const string COPYRIGHT = "Copyright";
        /// <summary>
        /// PUBLICATIONRIGHT, EAN_UPC, ISBN, SUBTRACKS and DEBUT_ALBUM are the five keys that
        /// APEv2TextFrame.IsCopyNeeded lists by name.
        /// </summary>
        public const string PUBLICATIONRIGHT = "Publicationright";
        public const string EAN_UPC = "EAN/UPC";
        public const string ISBN = "ISBN";
        public const string CATALOG = "Catalog";
        public const string YEAR = "Year";
        /// <summary>
        /// This key, like "Record Location", "CD Subtitle" and "Debut Album", contains a space as
        /// part of the key itself, and EAN_UPC contains a slash.
        /// </summary>
        public const string RECORD_DATE = "Record Date";
        public const string ALBUM_SUBTITLE = "SetSubtitle";
        public const string RECORD_LOCATION = "Record Location";
        public const string GENRE = "Genre";
        public const string ISRC = "ISRC";
        public const string LANGUAGE = "Language";
        public const string BIBLIOGRAPHY = "Bibliography";
        public const string ARTIST_SORT_ORDER = "ArtistSortOrder";
        public const string TITLE_SORT_ORDER = "TitleSortOrder";
        public const string ALBUM_SORT_ORDER = "AlbumSortOrder";
        public const string ALBUM_ARTIST_SORT_ORDER = "AlbumArtistSort";
        public const string REMIX = "Remix";
        /// <summary>
        /// Unlike most current keys, RATING, FEATURED_ARTIST, H2_BPM, SUBTRACKS, TAGGING_TIME,
        /// INVOLVED_PEOPLE, MUSICIAN_CREDIT_LIST and MULTIPLE_ARTISTS keep the "H2_" prefix and
        /// have no entry in the legacy class.
        /// </summary>
        public const string RATING = "H2_Rating";
        public const string OBSCURE = "Obscure";
        /// <summary>
        /// RELEASE_TYPE, OBSCURE, QUALITY and BPM share their values with the literals that
        /// APEv2TextFrame.GetExists tests, where such a frame exists only when its content parses
        /// to a positive integer. Changing a value here does not update those literals.
        /// </summary>
        public const string RELEASE_TYPE = "ReleaseType";
        public const string RELEASE_YEAR = "ReleaseYear";
        public const string FEATURED_ARTIST = "H2_FeaturedArtist";
        /// <summary>
        /// Besides this key there is BPM below, plus MM/BPM and WM/BPM in
        /// APEv2ReadOnlyTagFrameConstants.
        /// </summary>
        public const string H2_BPM = "H2_BPM";
        public const string MOOD = "Mood";
        public const string PREFERENCE = "Preference";
        public const string SITUATION = "Situation";
        public const string TEMPO = "Tempo";
        public const string CD = "CD";
        public const string BAND_ORCHESTRA = "BandOrchestra";
        public const string ALBUM_ARTIST = "AlbumArtist";
        public const string SUBTRACKS = "H2_Subtracks";
        public const string LYRICS = "Lyrics";
        public const string ENCODED_BY = "EncodedBy";
        public const string LYRICIST = "Lyricist";
        public const string ORIGINAL_FILENAME = "OriginalFilename";
        public const string ORIGINAL_TITLE = "OriginalTitle";
        public const string ORIGINAL_ARTIST = "OriginalArtist";
        public const string ARTIST_URL = "ArtistURL";
        public const string AUDIO_FILE_URL = "AudioFileURL";
        public const string ORIGINAL_LYRICIST = "OriginalLyricist";
        public const string PART_OF_SERIES = "PartOfSeries";
        public const string TAGGING_TIME = "H2_TaggingTime";
        public const string QUALITY = "Quality";  
        public const string ORIGINAL_RECORDING_DATE = "OriginalRecordingDate";
        public const string MEDIA = "Media";
        public const string SOFTWARE_SETTINGS = "SoftwareSettings";
        public const string COMMERCIAL_URL = "CommercialURL";
        public const string CONTENT_GROUP_DESCRIPTION = "ContentGroupDescription";
        public const string OWNER = "FileOwner";
        public const string PRODUCED_NOTICE = "ProducedNotice";
        public const string PUBLISHER_URL = "PublisherURL";
        public const string RADIO_STATION_URL = "RadioStationURL";
        public const string INVOLVED_PEOPLE = "H2_TIPL";
        public const string MUSICIAN_CREDIT_LIST = "H2_TMCL";
        public const string CATALOG_NUMBER = "CatalogNumber";
        public const string MULTIPLE_ARTISTS = "H2_MultipleArtists";
        /// <summary>
        /// Ten custom keys, the same count as the CUSTOM_n_OLD keys in the legacy class.
        /// </summary>
        public const string CUSTOM_1 = "Custom1";
        public const string CUSTOM_2 = "Custom2";
        public const string CUSTOM_3 = "Custom3";
        public const string CUSTOM_4 = "Custom4";
        public const string CUSTOM_5 = "Custom5";
        public const string CUSTOM_6 = "Custom6";
        public const string CUSTOM_7 = "Custom7";
        public const string CUSTOM_8 = "Custom8";
        public const string CUSTOM_9 = "Custom9";
        public const string CUSTOM_10 = "Custom10";
        public const string INITIALKEY = "InitialKey";
        public const string ALBUMVERSION = "AlbumVersion";
        public const string BPM = "BPM";
        public const string PUID = "Musicip_Puid";
        public const string MUSICBRAINZ_ARTIST = "Musicbrainz_Artistid";
        public const string MUSICBRAINZ_ALBUM = "Musicbrainz_Albumid";
        public const string ACOUSTID = "Acoustid";
        public const string ACOUSTID_FINGERPRINT = "Acoustid_Fingerprint";
        public const string MUSICBRAINZ_RECORDING = "Musicbrainz_Trackid";
        public const string DISCOGS_RELEASE_ID = "Discogs_ReleaseId";
        public const string DISCOGS_ARTIST_ID = "Discogs_ArtistId";
        public const string CD_SUBTITLE = "CD Subtitle";
        public const string ACCURATE_RIP = "AccurateRipDiscID";
        public const string DEBUT_ALBUM = "Debut Album";
        /// <summary>
        /// These upper-case keys contain "MP3GAIN" or "REPLAYGAIN", which IsCopyNeeded tests by
        /// case-sensitive substring. Any key containing those words qualifies, not only the ones
        /// listed here.
        /// </summary>
        public const string MP3GAIN_ALBUM_MINMAX = "MP3GAIN_ALBUM_MINMAX";
        public const string REPLAYGAIN_TRACK_GAIN = "REPLAYGAIN_TRACK_GAIN";
        public const string REPLAYGAIN_TRACK_PEAK = "REPLAYGAIN_TRACK_PEAK";
        public const string REPLAYGAIN_ALBUM_GAIN = "REPLAYGAIN_ALBUM_GAIN";
        public const string REPLAYGAIN_ALBUM_PEAK = "REPLAYGAIN_ALBUM_PEAK";
    }
}
