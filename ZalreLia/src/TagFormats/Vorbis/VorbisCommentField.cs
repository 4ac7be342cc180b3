/*
 * Represents one Vorbis comment entry as a key and text content. In a stream it is a 32-bit
 * little-endian byte length followed by UTF-8 "KEY=value" bytes. LoadFromStream parses the entry
 * and uppercases the key. GetFrameSize reports the same byte count that SaveToStream writes, so
 * the two must change together. Key lists classify the entry: integer-valued keys get a stricter
 * existence test, and IsCopyNeeded flags ReplayGain keys, H2_SUBTRACKS and any key outside the
 * known list. Key matching is case-sensitive, so a key set through the constructor only matches
 * these lists if it is given in uppercase.
 */
using ZalreLia.Helpers;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats.Vorbis
{
    public class VorbisCommentField : BaseTextFrame
    {
        private int _tagLength;
        private readonly bool _exists;

        /// <summary>
        /// Holds the length read by LoadFromStream; saving does not update it, so after edits it
        /// may differ from GetFrameSize minus 4.
        /// </summary>
        public int TagLength => _tagLength;

        public VorbisCommentField()
        {
        }

        public VorbisCommentField(string key = "", bool exists = false)
        {
            Key = key;
            _exists = exists;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            using var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true);
            // BinaryReader reads the length little-endian, and the reader is created with
            // leaveOpen set to true so disposing it leaves the caller's stream open.
            _tagLength = reader.ReadInt32();
            // A length running past the end of the stream stops the load with the stream
            // positioned just after the length, and Key and content keep their previous values.
            if (_tagLength + stream.Position > stream.Length)
            {
                return;
            }
            var comment = ValviDexHelpers.GetFixedSizeStringUtf8(stream, _tagLength);

            // Only the first '=' splits key from value, so the value may itself contain '='; e.g.
            // "artist =A=B" gives key "ARTIST" and content "A=B". Without any '=', Key and content
            // are left unchanged.
            var index = comment.IndexOf('=');
            if (index > -1)
            {
                var key = comment.Substring(0, index);
                Key = key.Trim().ToUpper();
                var content = comment.Substring(index + 1);
                SetContent(content);
            }
            // Only an H2_RATING value that parses as an integer is passed to UpsizeSmallRating;
            // any other text is kept as read.
            if (Key == "H2_RATING" && int.TryParse(Content, out _))
            {
                SetContent(ValviDexHelpers.UpsizeSmallRating(Content));
            }
        }

        /// <summary>
        /// Writes the layout LoadFromStream reads: the int32 byte count of key, '=' and content,
        /// then those UTF-8 bytes. The writer's Encoding.Default never applies, because only an int
        /// and raw byte arrays are written.
        /// </summary>
        public override void SaveToStream(Stream stream)
        {
            var data = System.Text.Encoding.UTF8.GetBytes(Content);
            var keyLiteral = $"{Key}=";
            var keyData = System.Text.Encoding.UTF8.GetBytes(keyLiteral);
            // The count covers key and value bytes only, not the 4-byte length itself; e.g.
            // "ARTIST=" (7 bytes) plus "Abc" (3 bytes) writes 10.
            var totalSize = keyData.Length + data.Length;
            using var writer = new BinaryWriter(stream, System.Text.Encoding.Default, true);
            writer.Write(totalSize);
            writer.Write(keyData, 0, keyData.Length);
            writer.Write(data, 0, data.Length);
        }

        private bool IsIntegerField
        {
            get
            {
                // Keys whose content is numeric; for them GetExists treats "0" and "-1" as no
                // value.
                List<string> integerFields = ["OBSCURE", "QUALITY", "RELEASE_TYPE", "DISCTOTAL"];
                return integerFields.IndexOf(Key) != -1;
            }
        }

        /// <summary>
        /// Decides whether the field carries a value: null or empty content never counts, and for
        /// integer keys "0" and "-1" do not count either.
        /// </summary>
        protected override bool GetExists()
        {
            if (IsIntegerField)
            {
                return !string.IsNullOrEmpty(Content)
                       && Content != "0"
                       && Content != "-1";
            }

            return !string.IsNullOrEmpty(Content);
        }

        /// <summary>
        /// True for the five ReplayGain keys, for H2_SUBTRACKS, and for every key missing from
        /// IsKnownField's list; REPLAYGAIN_REFERENCE_LOUDNESS is absent from that list, so it
        /// qualifies either way.
        /// </summary>
        public bool IsCopyNeeded =>
            string.Equals("REPLAYGAIN_ALBUM_GAIN", Key)
            || string.Equals("REPLAYGAIN_ALBUM_PEAK", Key)
            || string.Equals("REPLAYGAIN_REFERENCE_LOUDNESS", Key)
            || string.Equals("REPLAYGAIN_TRACK_GAIN", Key)
            || string.Equals("REPLAYGAIN_TRACK_PEAK", Key) // ReplayGain fields
            || string.Equals("H2_SUBTRACKS", Key) || !IsKnownField;

        public bool IsReplayGainField
        {
            get
            {
                List<string> rgFields =
                [
                    "REPLAYGAIN_TRACK_PEAK",
                    "REPLAYGAIN_TRACK_GAIN",
                    "REPLAYGAIN_ALBUM_PEAK",
                    "REPLAYGAIN_ALBUM_GAIN",
                    "REPLAYGAIN_REFERENCE_LOUDNESS"
                ];
                return rgFields.IndexOf(Key) != -1;
            }
        }

        /// <summary>
        /// Matches Key against a fixed list of recognized names by exact, case-sensitive
        /// comparison; the list is rebuilt on each call.
        /// </summary>
        public bool IsKnownField
        {
            get
            {
                var knownFields = new List<string>
                {
                    "TITLE",
                    "MUSICIP_PUID"
                    , "ALBUMVERSION"
                    , "ALBUM ARTIST"
                    , "ALBUMARTIST",
                    "CATALOG NUMBER"
                    , "VERSION"
                    , "ALBUM"
                    , "TRACKNUMBER"
                    , "ARTIST"
                    , "ORGANIZATION"
                    , "COMMENT"
                    , "GENRE"
                    , "DATE"
                    , "LOCATION"
                    , "COPYRIGHT"
                    , "PUBLISHER"
                    , "ISRC",
                    "LABELNO"
                    , "SOURCEMEDIA"
                    , "ENCODED-BY",
                    "ENCODING"
                    , "COMPOSER"
                    , "LYRICIST",
                    "CONDUCTOR"
                    , "ENSEMBLE"
                    , "PART"
                    , "RATING"
                    , "H2_SUBTITLE"
                    , "H2_ALBUM_SUBTITLE",
                    "H2_BAND_ORCH"
                    , "H2_FEAT_ARTIST"
                    , "DISCNUMBER"
                    , "BPM"
                    , "H2_RATING"
                    , "ORIGYEAR"
                    , "MOOD"
                    , "ORIGINALLYRICIST",
                    "ORIGINALTITLE"
                    , "PRODUCEDNOTICE"
                    , "PUBLISHERURL",
                    "RELEASEYEAR"
                    , "PREFERENCE"
                    , "TEMPO",
                    "BIOGRAPHY"
                    , "FILEOWNER"
                    , "INVOLVEDPEOPLES"
                    , "H2_MOOD"
                    , "MUSICIANCREDITS"
                    , "COMMERCIALURL"
                    , "CONTENCTGROUPDESCRIPTION"
                    , "CONTENTGROUPDESCRIPTION"
                    , "ORIGINALFILENAME"
                    , "ALBUMARTISTSORT"
                    , "ALBUMSORTORDER"
                    , "ARTISTSORT"
                    , "TITLESORTORDER"
                    , "SITUATION"
                    , "H2_SITUATION"
                    , "H2_PREFERENCE"
                    , "H2_TEMPO"
                    , "RELEASE_TYPE"
                    , "H2_RELEASE_YEAR"
                    , "H2_ASO"
                    , "H2_ARSO"
                    , "H2_TSO"
                    , "H2_BIO"
                    , "H2_CONDUCTOR"
                    , "H2_COMP"
                    , "H2_ENCODEDBY"
                    , "H2_FILEOWNER"
                    , "H2_ALBUM_ARTIST"
                    , "H2_SUBTRACKS"
                    , "H2_LYRICS"
                    , "LYRICS"
                    , "H2_LYRICIST"
                    , "H2_ORIGINAL_FILENAME"
                    , "H2_ORIGINAL_TITLE"
                    , "H2_ORIGINAL_ARTIST"
                    , "ORIGINALARTIST"
                    , "H2_ARTIST_URL"
                    , "H2_AUDIO_FILE_URL"
                    , "H2_LANGUAGE"
                    , "LANGUAGE"
                    , "H2_ORIGINAL_LYRICIST"
                    , "PART_OF_SERIES"
                    , "TAGGING_TIME"
                    , "QUALITY"
                    , "H2_ORIGINAL_DATE"
                    , "AUDIOFILEURL"
                    , "RADIOSTATIONURL"
                    , "AUTHORURL"
                    , "H2_ALBUM_GUID"
                    , "H2_MEDIA"
                    , "H2_SOFTWARE_SETTINGS"
                    , "H2_COMMERCIAL_URL"
                    , "H2_CONTENTGROUPDESCRIPTION"
                    , "H2_FILEOWNER"
                    , "H2_PRODUCEDNOTICE"
                    , "H2_PUBLISHERURL"
                    , "H2_RADIOSTATIONURL"
                    , "H2_TIPL"
                    , "H2_TMCL"
                    , "H2_CATALOG_NUMBER"
                    , "H2_ISRC",
                    "REPLAYGAIN_TRACK_PEAK",
                    "REPLAYGAIN_TRACK_GAIN",
                    "REPLAYGAIN_ALBUM_PEAK",
                    "REPLAYGAIN_ALBUM_GAIN"
                };
                return knownFields.IndexOf(Key) != -1;
            }
        }
        /// <summary>
        /// Returns 4 for the length prefix plus the UTF-8 size of "KEY=" and the content, which is
        /// exactly what SaveToStream writes; e.g. key "GENRE" with content "Rock" gives 4 + 6 + 4 =
        /// 14.
        /// </summary>
        protected override long GetFrameSize()
        {
            var data = System.Text.Encoding.UTF8.GetBytes(Content);
            var keyLiteral = $"{Key}=";
            var dataSize = System.Text.Encoding.UTF8.GetBytes(keyLiteral).Length + data.Length;
            return 4 + dataSize;
        }
    }
}
