/*
 * Holds the names used to find and write metadata in MP4 and M4A files: item atom names for each
 * tag field, the box types walked to reach the item list, and names for free-form entries. Most
 * are four characters because atom types are four bytes; a maintainer adding a field should keep
 * that length for atom names.
 */
namespace ZalreLia.TagFormats.M4A;

/// <summary>
/// Numeric format codes for embedded cover pictures.
/// </summary>
public enum M4APictureFormats
{
    JPEG = 13,
    PNG = 14
}

public static class M4ATagConstants
{
    /// <summary>
    /// Four NUL characters, the same test AiffAudioFile uses to spot a zero-filled chunk name.
    /// </summary>
    public const string EMPTY_ATOM = "\0\0\0\0";
    /// <summary>
    /// Names starting with © are four characters only if © is written as one byte, as in Latin-1;
    /// ASCII would replace it with '?', and UTF-8 would use two bytes and make the name five bytes
    /// long.
    /// </summary>
    public const string ITUNES_TITLE = "©nam";
    public const string ITUNES_ARTIST = "©ART";
    public const string ITUNES_GENRE = "©gen";
    public const string ITUNES_ID31_GENRE = "gnre";
    public const string ITUNES_PUBLISHER = "labl";
    public const string ITUNES_ALBUM = "©alb";
    public const string ITUNES_COMMENT = "©cmt";
    public const string ITUNES_RECORDING_YEAR = "©day";
    public const string ITUNES_BPM = "tmpo";
    public const string ITUNES_SOFTWARE_SETTINGS = "©too";
    public const string ITUNES_FREEFORM = "----";
    public const string ITUNES_COMPOSER = "©wrt";
    public const string ITUNES_TRACK = "trkn";
    public const string ITUNES_CD = "disk";
    public const string ITUNES_AUDIO_FILE_INFORMARION_WEBPAGE = "furl";
    public const string ITUNES_OFFICIAL_ARTIST_WEBPAGE = "aurl";
    public const string ITUNES_AUDIO_SOURCE_WEBPAGE = "surl";
    public const string ITUNES_RADIO_STATION_WEBPAGE = "rurl";
    public const string ITUNES_BUY_CD_WEBPAGE = "burl";
    public const string ITUNES_BAND_ORCHESTRA = "orch";
    public const string ITUNES_CONDUCTOR = "cond";
    public const string ITUNES_LYRICIST = "lyrt";
    public const string ITUNES_ORIGINAL_LYRICIST = "olyr";
    public const string ITUNES_RADIOSTATION_NAME = "rnam";
    public const string ITUNES_ORIGINAL_ARTIST = "©ope";
    public const string ITUNES_COPYRIGHT = "©cpy";
    public const string ITUNES_GENERAL_URL = "©url";
    public const string ITUNES_ENCODED_BY = "©enc";
    public const string ITUNES_MOOD = "mood";
    public const string ITUNES_ISRC = "ISRC";
    public const string ITUNES_CATALOG_NUMBER = "cat#";
    public const string ITUNES_RATING = "rati";
    public const string ITUNES_GROUPING = "©grp";
    public const string ITUNES_LYRICS = "©lyr";
    public const string ITUNES_COMPILATION = "cpil";
    public const string ITUNES_PICTURE = "covr";
    public const string ITUNES_INITIALKEY = "tkey";
    public const string ITUNES_SUBTITLE = "tit3";
    public const string ITUNES_ALBUM_ARTIST_H2 = "alba";
    public const string ITUNES_ALBUM_ARTIST = "aART";
    public const string ITUNES_ALBUM_ARTIST_SORT_ORDER = "soaa";
    public const string ITUNES_REMIX = "remx";
    public const string ITUNES_FEATURED_ARTIST = "feat";
    public const string ITUNES_RELEASE_TYPE = "rtyp";
    /// <summary>
    /// Each of the three sort-order fields has a second code ending in _OLD; a lookup that should
    /// accept either spelling must test both constants.
    /// </summary>
    public const string ITUNES_ALBUM_SORT_ORDER = "soal";
    public const string ITUNES_ALBUM_SORT_ORDER_OLD = "also";
    public const string ITUNES_ARTIST_SORT_ORDER = "soar";
    public const string ITUNES_ARTIST_SORT_ORDER_OLD = "arso";
    public const string ITUNES_TITLE_SORT_ORDER = "sonm";
    public const string ITUNES_TITLE_SORT_ORDER_OLD = "tiso";
    public const string ITUNES_BIOGRAPHY = "biog";
    public const string ITUNES_ORIGINAL_FILENAME = "orfn";
    public const string ITUNES_PREFERENCE = "pref";
    public const string ITUNES_SITUATION = "situ";
    public const string ITUNES_STUDIO = "stud";
    public const string ITUNES_TEMPO = "temp"; // Vague
    public const string ITUNES_ORIGINAL_TITLE = "otit";
    public const string ITUNES_LANGUAGE = "mlng";
    public const string ITUNES_PART_OF_SERIES = "pose";
    public const string ITUNES_SUBTRACKS = "sutr"; // Pure guess
    public const string ITUNES_RELEASE_YEAR = "rely";
    public const string ITUNES_QUALITY = "qual";
    public const string ITUNES_ALBUM_SUBTITLE = "astt";
    public const string ITUNES_ORIGINAL_RECORDING_YEAR = "oyer";
    public const string ITUNES_ALBUM_GUID = "agui";
    public const string ITUNES_MEDIA = "tmed";
    public const string ITUNES_COMMERCIAL_URL = "curl";
    public const string ITUNES_OWNER = "owne";
    public const string ITUNES_PRODUCED_NOTICE = "pron";
    public const string ITUNES_PUBLISHER_URL = "purl";
    public const string ITUNES_TIPL = "tipl";
    public const string ITUNES_TMCL = "tmcl";
    public const string ITUNES_MULTIPLE_ARTISTS = "muar";
    public const string ITUNES_OBSCURE = "obsc";
    /// <summary>
    /// The ten custom fields run hcf1 to hcf9 and then hcfx, because hcf10 would be five
    /// characters.
    /// </summary>
    public const string ITUNES_CUST1 = "hcf1";
    public const string ITUNES_CUST2 = "hcf2";
    public const string ITUNES_CUST3 = "hcf3";
    public const string ITUNES_CUST4 = "hcf4";
    public const string ITUNES_CUST5 = "hcf5";
    public const string ITUNES_CUST6 = "hcf6";
    public const string ITUNES_CUST7 = "hcf7";
    public const string ITUNES_CUST8 = "hcf8";
    public const string ITUNES_CUST9 = "hcf9";
    public const string ITUNES_CUST10 = "hcfx";
    public const string ITUNES_ALBUM_VERSION = "alve";
    public const string ITUNES_HMM_RATING = "h2ra";
    /// <summary>
    /// These three names are longer than four characters, so they are not atom types like the
    /// fields above.
    /// </summary>
    public const string ITUNES_CUSTOM_PUBLISHER = "publisher";
    public const string ITUNES_CUSTOM_RELEASE_TYPE = "releasetype";
    public const string MIXED_IN_KEY_KEY = "initialkey";

    #region structure parsing
    /// <summary>
    /// Box types used to walk the file structure; in MP4 the item list ilst sits inside meta, which
    /// sits inside udta.
    /// </summary>
    public const string ITUNES_TRAK = "trak";
    public const string ITUNES_MVHD = "mvhd";
    public const string ITUNES_META = "meta";
    public const string ITUNES_UDTA = "udta";
    public const string ITUNES_ILST = "ilst";
    public const string ITUNES_DATA = "data";
    public const string ITUNES_FREE = "free";
    public const string ITUNES_HDLR = "hdlr";
    public const int ITUNES_HDLR_SIZE = 34;
    #endregion

    #region Custom frames
    public const string ITUNES_PUID = "puid"; // Unique identifier web service (PUID or AcoustID)
    /// <summary>
    /// These custom names contain spaces and capital letters, so matching them must use the exact
    /// text, case and spacing.
    /// </summary>
    public const string ITUNES_ACOUSTICID_ID = "Acoustid Id"; // Acoustic Id
    public const string ITUNES_ACOUSTICID_FINGERPRINT = "Acoustid Fingerprint"; // Acoustic Fingerprint
    public const string ITUNES_MUSICBRAINZ_ARTIST = "MusicBrainz Artist Id"; // Musicbrainz ID
    public const string ITUNES_MUSICBRAINZ_ALBUM = "MusicBrainz Album Id"; // Musicbrainz Album ID
    public const string ITUNES_MUSICBRAINZ_RECORDING = "MusicBrainz Track Id"; // Musicbrainz Recording ID
    public const string ITUNES_DISCOGS_RELEASE_ID = "Discogs Relase Id"; // Discogs Release ID
    public const string ITUNES_DISCOGS_ARTIST_ID = "Discogs Artist Id"; // Discogs Artist ID
    public const string ITUNES_CD_SUBTITLE = "CD Subtitle";
    public const string ITUNES_TEMPERATURE = "htmp";
    #endregion
}
