/*
 * Holds string keys for older APE items, alongside the current keys in APEv2TagFrameConstants.
 * Most entries are the current key with the prefix added, for example CUSTOM_1_OLD "H2_Custom1"
 * against CUSTOM_1 "Custom1", so the two classes pair up by constant name. Each value is a const,
 * so it is copied into referencing code at compile time, and changing one means rebuilding those
 * callers.
 */
namespace ZalreLia.TagFormats.APEv2
{
    /// <summary>
    /// Field names used by legacy ape tags, which carry an "H2_" prefix
    /// </summary>
    public class APEv2LegacyTagFrameConstants
    {
        public const string PREFERENCE_OLD = "H2_Preference";
        public const string SITUATION_OLD = "H2_Situation";
        public const string TEMPO_OLD = "H2_Tempo";
        public const string CUSTOM_1_OLD = "H2_Custom1";
        public const string CUSTOM_2_OLD = "H2_Custom2";
        public const string CUSTOM_3_OLD = "H2_Custom3";
        public const string CUSTOM_4_OLD = "H2_Custom4";
        public const string CUSTOM_5_OLD = "H2_Custom5";
        public const string CUSTOM_6_OLD = "H2_Custom6";
        public const string CUSTOM_7_OLD = "H2_Custom7";
        public const string CUSTOM_8_OLD = "H2_Custom8";
        public const string CUSTOM_9_OLD = "H2_Custom9";
        public const string CUSTOM_10_OLD = "H2_Custom10";
        public const string CATALOG_NUMBER_OLD = "H2_CatalogNumber";
        public const string PRODUCED_NOTICE_OLD = "H2_ProducedNotice";
        public const string PUBLISHER_URL_OLD = "H2_PublisherURL";
        public const string RADIO_STATION_URL_OLD = "H2_RadioStationURL";
        public const string REMIX_OLD = "H2_Remix";
        public const string OBSCURE_OLD = "H2_Obscure";
        public const string RELEASE_TYPE_OLD = "H2_ReleaseType";
        public const string RELEASE_YEAR_OLD = "H2_ReleaseYear";
        public const string MOOD_OLD = "H2_Mood";
        public const string CD_OLD = "H2_CD";
        /// <summary>
        /// Unlike its neighbours, this key has no prefix and no counterpart with the same value in
        /// APEv2TagFrameConstants, whose disc key is CD "CD".
        /// </summary>
        public const string MP3TAG_DISCNUMBER = "Discnumber";
        public const string ALBUM_SUBTITLE_OLD = "H2_SetSubtitle";
        public const string ARTIST_SORT_ORDER_OLD = "H2_ArtistSortOrder";
        public const string ALBUM_SORT_ORDER_OLD = "H2_AlbumSortOrder";
        public const string TITLE_SORT_ORDER_OLD = "H2_TitleSortOrder";
        /// <summary>
        /// The old suffix is shortened to "SO" while the current key is "AlbumArtistSort", so this
        /// pair cannot be matched by stripping the prefix.
        /// </summary>
        public const string ALBUM_ARTIST_SORT_ORDER_OLD = "H2_AlbumArtistSO";
        public const string BAND_ORCHESTRA_OLD = "H2_BandOrchestra";
        public const string ALBUM_ARTIST_OLD = "H2_AlbumArtist";
        public const string LYRICS_OLD = "H2_Lyrics";
        public const string ENCODED_BY_OLD = "H2_EncodedBy";
        public const string LYRICIST_OLD = "H2_Lyricist";
        public const string ORIGINAL_FILENAME_OLD = "H2_OriginalFilename";
        public const string ORIGINAL_TITLE_OLD = "H2_OriginalTitle";
        public const string ORIGINAL_ARTIST_OLD = "H2_OriginalArtist";
        public const string ARTIST_URL_OLD = "H2_ArtistURL";
        public const string AUDIO_FILE_URL_OLD = "H2_AudioFileURL";
        public const string ORIGINAL_LYRICIST_OLD = "H2_OriginalLyricist";
        public const string PART_OF_SERIES_OLD = "H2_PartOfSeries";
        public const string QUALITY_OLD = "H2_Quality";
        /// <summary>
        /// The constant name says RECORD_DATE, but the value spells "OriginalRecordingDate", which
        /// matches the current ORIGINAL_RECORDING_DATE key.
        /// </summary>
        public const string ORIGINAL_RECORD_DATE_OLD = "H2_OriginalRecordingDate";
        public const string MEDIA_OLD = "H2_Media";
        public const string SOFTWARE_SETTINGS_OLD = "H2_SoftwareSettings";
        public const string COMMERCIAL_URL_OLD = "H2_CommercialURL";
        public const string CONTENT_GROUP_DESCRIPTION_OLD = "H2_ContentGroupDescription";
        /// <summary>
        /// The value is "H2_FileOwner", which matches the current OWNER key "FileOwner" rather than
        /// the constant name.
        /// </summary>
        public const string OWNER_OLD = "H2_FileOwner";       
    }
}
