/*
 * Maps C# constant names to the uppercase string keys used for tag and file fields. The values
 * have no spaces. Sort-order variants append "-SO" to their base key. Several keys differ from
 * their constant names, so callers must use the constants rather than build keys from member
 * names. Because these are const strings, each value is compiled into every caller, so changing
 * one also means rebuilding those callers.
 */
namespace IMShared
{
    /// <summary>
    /// Declared as a non-static class, so it can be instantiated even though it holds only
    /// constants.
    /// </summary>
    public class TagConstants
    {
        public const string ALBUM = "ALBUM";
        public const string ALBUM_ARTIST = "ALBUMARTIST";
        /// <summary>
        /// Sort-order keys are the base key plus "-SO". For example, ALBUMARTIST becomes
        /// ALBUMARTIST-SO, and the same pattern holds for the album, artist and title keys.
        /// </summary>
        public const string ALBUM_ARTIST_SORT_ORDER = "ALBUMARTIST-SO";
        public const string ALBUM_SORT_ORDER = "ALBUM-SO";
        public const string ALBUM_SUBTITLE = "ALBUMSUBTITLE";
        public const string ALBUM_VERSION = "ALBUMVERSION";
        public const string ARTIST = "ARTIST";
        public const string ARTIST_SORT_ORDER = "ARTIST-SO";
        public const string BAND_ORCHESTRA = "BANDORCHESTRA";
        public const string BITRATE = "BITRATE";
        public const string BPM = "BPM";
        public const string CATALOG_NUMBER = "CATALOGNUMBER";
        public const string CHANNELS = "CHANNELS";
        public const string COMMENT = "COMMENT";
        public const string COMPOSER = "COMPOSER";
        public const string CONDUCTOR = "CONDUCTOR";
        public const string COPYRIGHT = "COPYRIGHT";
        /// <summary>
        /// Key differs from the constant name: CURRENT_CD maps to CD, and CURRENT_TRACK maps to
        /// TRACK.
        /// </summary>
        public const string CURRENT_CD = "CD";
        public const string CURRENT_TRACK = "TRACK";
        public const string CUSTOM_1 = "CUSTOM1";
        /// <summary>
        /// Declared out of numeric order, between CUSTOM_1 and CUSTOM_2, but the values still cover
        /// CUSTOM1 through CUSTOM10.
        /// </summary>
        public const string CUSTOM_10 = "CUSTOM10";
        public const string CUSTOM_2 = "CUSTOM2";
        public const string CUSTOM_3 = "CUSTOM3";
        public const string CUSTOM_4 = "CUSTOM4";
        public const string CUSTOM_5 = "CUSTOM5";
        public const string CUSTOM_6 = "CUSTOM6";
        public const string CUSTOM_7 = "CUSTOM7";
        public const string CUSTOM_8 = "CUSTOM8";
        public const string CUSTOM_9 = "CUSTOM9";
        public const string ENCODED_BY = "ENCODEDBY";
        public const string ENCODING_TYPE = "ENCODINGTYPE";
        public const string FILE_DATE = "FILEDATE";
        /// <summary>
        /// FILE_OWNER maps to OWNER, not FILEOWNER.
        /// </summary>
        public const string FILE_OWNER = "OWNER";
        public const string FILE_SIZE = "FILESIZE";
        public const string FILENAME = "FILENAME";
        public const string FILENAME_NO_EXT = "FILENAMENOEXT";
        public const string FREQUENCY = "FREQUENCY";
        public const string GENRE = "GENRE";
        public const string GROUPING = "GROUPING";
        public const string INITIAL_KEY = "INITIALKEY";
        public const string ISRC = "ISRC";
        public const string ITERATOR = "ITERATOR";
        public const string LABEL = "LABEL";
        public const string LANGUAGE = "LANGUAGE";
        public const string LYRICIST = "LYRICIST";
        public const string MEDIA = "MEDIA";
        public const string MOOD = "MOOD";
        public const string ORIGINAL_ARTIST = "ORIGINALARTIST";
        public const string ORIGINAL_FILENAME = "ORIGINALFILENAME";
        public const string ORIGINAL_LYRICIST = "ORIGINALLYRICIST";
        public const string ORIGINAL_RELEASE_YEAR = "ORIGINALRELEASEYEAR";
        public const string ORIGINAL_TITLE = "ORIGINALTITLE";
        public const string PART_OF_SERIES = "PARTOFSERIES";
        public const string PATH = "PATH";
        public const string PREFERENCE = "PREFERENCE";
        public const string PRODUCED = "PRODUCED";
        /// <summary>
        /// Unlike most keys, a few values keep an underscore: QUALITY_TEXT, RATING_TEXT,
        /// RATING_INTEGER and ALBUM_PATH.
        /// </summary>
        public const string QUALITY_TEXT = "QUALITY_TEXT";
        /// <summary>
        /// The value constant drops its suffix, so QUALITY_VALUE is QUALITY while the text form is
        /// QUALITY_TEXT. Rating follows the same split and adds a third key, RATING_INTEGER.
        /// </summary>
        public const string QUALITY_VALUE = "QUALITY";
        public const string RATING_TEXT = "RATING_TEXT";
        public const string RATING_VALUE = "RATING";
        public const string RATING_INTEGER = "RATING_INTEGER";
        public const string RECORDING_YEAR = "RECORDINGYEAR";
        public const string RELEASE_TYPE = "RELEASETYPE";
        public const string RELEASE_YEAR = "RELEASEYEAR";
        /// <summary>
        /// YEAR is a key of its own, separate from RELEASE_YEAR, RECORDING_YEAR and
        /// ORIGINAL_RELEASE_YEAR; nothing here links them.
        /// </summary>
        public const string YEAR = "YEAR";
        public const string REMIX = "REMIX";
        public const string SITUATION = "SITUATION";
        public const string SOFTWARE_SETTINGS = "SOFTWARESETTINGS";
        /// <summary>
        /// SONG_LENGTH maps to LENGTH, which is separate from TOTAL_LENGTH further down.
        /// </summary>
        public const string SONG_LENGTH = "LENGTH";
        public const string STUDIO = "STUDIO";
        public const string SUBTITLE = "SUBTITLE";
        public const string TEMPO = "TEMPO";
        public const string TITLE = "TITLE";
        public const string TITLE_SORT_ORDER = "TITLE-SO";
        public const string TOTAL_CDS = "TOTALCDS";
        public const string TOTAL_TRACKS = "TOTALTRACKS";
        public const string FILETYPE = "FILETYPE";
        public const string TOTAL_LENGTH = "TOTALLENGTH";
        public const string ADDED_DATE = "ADDEDDATE";
        public const string ALBUMCOLLECTIONS = "ALBUMCOLLECTIONS";
        public const string ITEMTYPE = "ITEMTYPE";
        public const string BPS = "BPS";
        public const string ALBUM_PATH = "ALBUM_PATH";
        public const string COUNTRY = "COUNTRY";
        public const string FORMED = "FORMED";
        public const string DISBANDED = "DISBANDED";
        public const string ARTISTURL = "ARTISTURL";
        public const string BORNED = "BORNED";
        public const string ISARTIST = "ISARTIST";
        public const string FEATURED_ARTIST = "FEATUREDARTIST";
        public const string DELETE = "DELETE";
    }
}
