namespace ZalreLia.TagFormats.Wave;

public static class WaveConstants
{
    /// <summary>
    /// The trailing space fills the name out to the four bytes a chunk ID needs.
    /// </summary>
    public const string KEY_NAME_CUE = "cue ";
    /// <summary>
    /// Tag fields sit as sub-chunks inside a chunk with this ID.
    /// </summary>
    public const string KEY_NAME_LIST = "LIST";
    public const string WAV_H2_ALBUM_ARTIST = "IAAR";
    public const string WAV_ARTIST_ID = "IART";
    public const string WAV_PUBLISHER = "ICMS";
    public const string WAV_COMMENT_ID = "ICMT";
    public const string WAV_H2_RELEASEYEAR = "ICRD";
    public const string WAV_GENRE_ID = "IGNR";
    public const string WAV_COMPOSER = "IMUS";
    public const string WAV_TITLE_ID = "INAM";
    public const string WAV_ALBUM_ID = "IPRD";
    public const string WAV_ENCODING = "ISFT";
    /// <summary>
    /// The same text as the MP4 ISRC atom name.
    /// </summary>
    public const string WAV_ISRC = "ISRC";
    /// <summary>
    /// Two IDs exist for the track number, ITRK and TRKN; code that reads the track number must
    /// check both.
    /// </summary>
    public const string WAV_TRACKNUMBER_ID_ORG = "ITRK";
    public const string WAV_TRACKNUMBER_ID = "TRKN";
    public const string WAV_LYRICIST = "IWRI";
    public const string WAV_COPYRIGHT_ID = "ICOP";
    public const string WAV_RATING = "IRTD";
    public const string WAV_H2_LANGUAGE = "ILNG";
    public const string WAV_SOURCEMEDIA = "IMED";
    public const string WAV_H2_PRODUCED_NOTICE = "IPRO";
    public const string WAV_STUDIO = "ISTD";
    public const string WAV_ENCODED_BY = "ITCH";
    public const string WAV_INITIALKEY = "TKEY";
    public const string WAV_LYRICS_ID = "LYRI";
    public const string WAV_H2_FEAT_ARTIST = "FTAR";
    // Project ID3 Frames                      
    public const string WAV_SUBTITLE = "SUBT";
    public const string WAV_H2_ALBUM_ARTIST_SO = "AARS";
    public const string WAV_REMIX_ID = "REMX";
    public const string WAV_DISCNUMBER = "DISC";
    public const string WAV_H2_RELEASETYPE = "RELT";
    public const string WAV_H2_ALBUM_SORT_ORDER = "ALBS";
    public const string WAV_H2_ARTIST_SORT_ORDER = "ARTS";
    public const string WAV_H2_TITLE_SORT_ORDER = "TITS";
    public const string WAV_BANDORCHESTRA = "BAOR";
    public const string WAV_H2_BIOGRAPHY = "BIOG";
    /// <summary>
    /// BPM uses an I-prefixed ID like the INFO fields, even though it is listed among the extra
    /// fields.
    /// </summary>
    public const string WAV_BPM = "IBPM";
    public const string WAV_CONDUCTOR = "COND";
    public const string WAV_MOOD = "MOOD";
    public const string WAV_H2_MULTIPLE_ARTISTS = "MART";
    public const string WAV_H2_ORIGINAL_FILENAME = "ORFN";
    public const string WAV_H2_PREFERENCE = "PREF";
    public const string WAV_H2_SITUATION = "SITU";
    public const string WAV_H2_TEMPO = "TMPO";
    public const string WAV_H2_ORIGINAL_TITLE = "ORTI";
    public const string WAV_H2_OBSCURE = "OBSC";
    public const string WAV_H2_ORIGINAL_ARTIST = "ORAR";
    public const string WAV_H2_ARTIST_URL = "WART";
    public const string WAV_H2_AUDIO_FILE_URL = "WAFL";
    public const string WAV_H2_ORIGINAL_LYRICIST = "OLYR";
    public const string WAV_H2_PART_OF_SERIES = "PAOS";
    public const string WAV_H2_SUBTRACKS = "SBTR";
    public const string WAV_H2_TAGGING_TIME = "TDTG";
    public const string WAV_RECORDINGDATE = "RECY";
    public const string WAV_H2_QUALITY = "QUAL";
    public const string WAV_H2_ALBUM_SUBTITLE = "ALSU";
    public const string WAV_H2_ORIGINAL_DATE_ID = "ORGY";
    public const string WAV_H2_ALBUM_GUID = "ALBI";
    public const string WAV_H2_COMMERCIAL_URL = "WCOM";
    public const string WAV_H2_CONTENT_GROUP_DESCRIPTION = "CGDE";
    public const string WAV_H2_OWNER = "OWNE";
    public const string WAV_H2_PUBLISHER_URL = "WPUB";
    public const string WAV_H2_RADIO_STATION_URL = "WRST";
    public const string WAV_H2_TIPL = "TIPL";
    public const string WAV_H2_TMCL = "TMCL";
    public const string WAV_LABELNO = "CATN";
    public const string WAV_H2_CUST1 = "HCF1";
    public const string WAV_H2_CUST2 = "HCF2";
    public const string WAV_H2_CUST3 = "HCF3";
    public const string WAV_H2_CUST4 = "HCF4";
    public const string WAV_H2_CUST5 = "HCF5";
    public const string WAV_H2_CUST6 = "HCF6";
    public const string WAV_H2_CUST7 = "HCF7";
    public const string WAV_H2_CUST8 = "HCF8";
    public const string WAV_H2_CUST9 = "HCF9";
    /// <summary>
    /// As in the MP4 constants, the tenth custom field ends in X to stay four characters.
    /// </summary>
    public const string WAV_H2_CUST10 = "HCFX";
    public const string WAV_ALBUM_VERSION = "ALVE";
    public const string WAV_PUID = "PUID";
    public const string WAV_H2_TEMPERATURE = "HTMP";
}
