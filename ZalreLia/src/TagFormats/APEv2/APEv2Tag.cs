/*
 * Reads an APEv2 tag by seeking back from a given stream position to its 32-byte footer and, when
 * the footer's flags say so, on to the header before the items, then loads each item into one
 * in-memory list of text and image frames. Every getter looks a key up in that list
 * case-insensitively, many falling back to an "H2_" variant or other alternate keys, and every
 * setter updates the first matching text frame or appends a new one. SaveToStream writes header,
 * items and footer at the stream's current position, sizing header and footer from the same list.
 * Ratings live as one "H2_Rating" text item and are parsed into POPM frames only when a tag is
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;
using ZalreLia.Interfaces;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats.APEv2
{
    /// <summary>
    /// State carries across calls: BindInterfaces supplies the settings and field mapper read by
    /// the track, CD, rating and custom-field members, LoadFromStream fills the item list, and
    /// setters edit that list until SaveToStream writes it; only LoadFromStream and Clear reset it.
    /// </summary>
    public class APEv2Tag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
    {
        /// <summary>
        /// Header and footer each take 32 bytes as read and written here: 8 name bytes, four 32-bit
        /// integers (version, size, item count, flags) and 8 reserved bytes.
        /// </summary>
        private const int APE_FOOTER_SIZE = 32;
        /// <summary>
        /// Marks both header and footer; ReadFooter compares against it exactly, and ReadHeader
        /// does too apart from its one-byte-shift case.
        /// </summary>
        private const string APE_HEADER_FOOTER_NAME = "APETAGEX";

        /// <summary>
        /// Holds items in file order followed by items appended by setters; image items always
        /// carry the key "IMAGE" because both ReadIndividualFields and SetPictures assign it, and
        /// every other entry is a text frame added by ReadIndividualFields or SetString.
        /// </summary>
        private readonly List<BaseTagField> _frameList = new();
        /// <summary>
        /// Built from the "H2_Rating" item by ConvertRatings at the end of each LoadFromStream and
        /// emptied by Clear; SetRating changes only the text item, so Rating and Ratings keep the
        /// loaded values until the next load.
        /// </summary>
        private readonly List<Id3V2POPMFrame> _ratingsList = new();

        /// <summary>
        /// Set only by a load that reads the items; Size reports 0 while it is false.
        /// </summary>
        private bool _tagExists;
        private bool _hasHeader;
        /// <summary>
        /// True when the 32 bytes before the load position start with the tag name; size, count and
        /// flags are stored from those bytes either way.
        /// </summary>
        private bool _validFooter;
        private bool _validHeader;
        /// <summary>
        /// Byte count as read from the footer or header: items plus footer, without the header,
        /// which is why LoadFromStream seeks back a further 32 bytes to reach a header.
        /// </summary>
        private int _tagSize;
        /// <summary>
        /// Taken from the footer and replaced by the header's value when a header is read;
        /// ReadIndividualFields reads exactly this many items.
        /// </summary>
        private int _numberOfItems;
        /// <summary>
        /// Start of the header when a valid one was read, otherwise the start of the first item.
        /// </summary>
        private long _offsetInStream;

        /// <summary>
        /// Last stream passed to LoadFromStream; ReadHeader and ReadIndividualFields read from its
        /// current position, so they depend on the seeks LoadFromStream makes before calling them.
        /// </summary>
        private Stream _stream;
        private IIMTagSettings _iimTagSettings;
        private ICustomFieldMapper _customFieldMapper;

        /// <summary>
        /// Copies only text items, each through SetString, so keys already here are overwritten in
        /// place (matched case-insensitively) and new ones are appended; images, and items that
        /// only this tag has, are left as they are.
        /// </summary>
        public void CopyFrom(APEv2Tag source)
        {
            foreach (var field in source._frameList)
            {
                if (field is APEv2TextFrame textFrame)
                {
                    SetString(textFrame.Key, textFrame.Content);
                }
            }
        }

        /// <summary>
        /// Works like CopyFrom but copies only the text items whose IsCopyNeeded flag is set.
        /// </summary>
        public void CopyNeededFields(APEv2Tag source)
        {
            foreach (var field in source._frameList)
            {
                if (field is APEv2TextFrame textFrame)
                {
                    if (textFrame.IsCopyNeeded)
                    {
                        SetString(textFrame.Key, textFrame.Content);
                    }
                }
            }
        }

        /// <summary>
        /// Blanks rather than removes every item whose key contains "H2_" in any case; the blank
        /// items stay in the list, and the getters treat an empty value as missing. Image items are
        /// keyed "IMAGE" and so never reach the cast.
        /// </summary>
        public void ClearFrames()
        {
            foreach (var frame in _frameList)
            {
                if (frame.Key.Contains("H2_", StringComparison.InvariantCultureIgnoreCase))
                {
                    ((APEv2TextFrame)frame).Content = string.Empty;
                }
            }
        }

        /// <summary>
        /// Raw lookup by any key, case-insensitive; a missing key or an image item gives an empty
        /// string.
        /// </summary>
        public string GetNamedTag(string key)
        {
            return GetStringOrDefault(key);
        }

        /// <summary>
        /// Splits the rating item on ';' and turns each part into a POPM frame: a part with '=' is
        /// split at its first '=' into e-mail and value, and a part without one is a bare value
        /// with an empty e-mail. Example: "user=196;128" gives ("user", 196) and ("", 128).
        /// </summary>
        private void ConvertRatings()
        {
            _ratingsList.Clear();

            var ratingTag = GetStringOrDefault("H2_Rating");
            if (!string.IsNullOrEmpty(ratingTag))
            {
                var ratings = ratingTag.Split(';').ToList();
                foreach (var rating in ratings)
                {
                    var position = rating.IndexOf('=');
                    if (position != -1)
                    {
                        var email = rating.Substring(0, position);
                        // A failed parse leaves 0; the byte cast keeps only the low 8 bits in the
                        // default unchecked context, so 300 becomes 44.
                        int.TryParse(rating.Substring(position + 1), out var ratingValue);

                        var popmFrame = new Id3V2POPMFrame("POPM")
                        {
                            EMail = email,
                            Rating = (byte)ratingValue
                        };

                        _ratingsList.Add(popmFrame);
                    }
                    else
                    {
                        // An empty part, as left by a trailing ';', fails to parse and gives a
                        // frame with an empty e-mail and rating 0.
                        int.TryParse(rating, out var popmRating);

                        var popmFrame = new Id3V2POPMFrame("POPM")
                        {
                            EMail = string.Empty,
                            Rating = (byte)popmRating
                        };

                        _ratingsList.Add(popmFrame);
                    }
                }
            }
        }
        
        /// <summary>
        /// Stores the settings and mapper used later by track and CD formatting, the Rating getter
        /// and the custom fields; before this call both are null, and the custom-field members then
        /// skip the mapper.
        /// </summary>
        public void BindInterfaces(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
        {
            _iimTagSettings = iimTagSettings;
            _customFieldMapper = customFieldMapper;
        }

        /// <summary>
        /// Expects the position reached through seekOrigin and offset to be the end of the tag,
        /// just past the footer. Example with a header and a tag size of 100: the footer is read
        /// from end minus 32, which leaves the position at the end again, and the seek of -(100 +
        /// 32) then lands on the header's first byte.
        /// </summary>
        public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0)
        {
            _frameList.Clear();
            // A load that finds no tag must not report the previous load's tag.
            _tagExists = false;
            _validHeader = false;
            _stream = stream;
            // The caller's offset and origin are applied first, so the footer is looked for in the
            // 32 bytes just before that point.
            _stream.Seek(offset, seekOrigin);
            // ReadFooter consumes exactly 32 bytes, so after it the position is back at the tag
            // end, which the relative seeks below rely on.
            _stream.Seek(-APE_FOOTER_SIZE, SeekOrigin.Current);
            ReadFooter(_stream);
            if (_validFooter)
            {
                if (_hasHeader)
                {
                    // The size excludes the header, so going back size plus 32 from the end
                    // reaches the header start.
                    stream.Seek(-(_tagSize + APE_FOOTER_SIZE), SeekOrigin.Current);
                    ReadHeader();
                }
                else
                {
                    // Without a header, going back by the size lands on the first item, which is
                    // also where the offset points.
                    stream.Seek(-_tagSize, SeekOrigin.Current);
                    _offsetInStream = stream.Position;
                }

                // A tag without a header is read on the footer alone.
                if (_validHeader || !_hasHeader)
                {
                    ReadIndividualFields();
                    _tagExists = true;
                }
            }

            // Runs on every load, so a load that finds no tag also empties the rating list.
            ConvertRatings();
        }

        /// <summary>
        /// Reads the header at the current position; on both the found and not-found paths the
        /// position ends at the first item.
        /// </summary>
        private void ReadHeader()
        {
            var headerFooterNameFound = false;
            using (var reader = new BinaryReader(_stream, Encoding.ASCII, true))
            {
                var headerFooterName = new string(reader.ReadChars(APE_HEADER_FOOTER_NAME.Length));
                // If the 8 bytes read begin with the name minus its first letter, the header is
                // taken to start one byte earlier: the position steps back 8 and then 1 more, and
                // the name is read again.
                if (headerFooterName.StartsWith("PETAGEX", StringComparison.CurrentCultureIgnoreCase))
                {
                    _stream.Position -= APE_HEADER_FOOTER_NAME.Length;
                    _stream.Position -= 1;
                    headerFooterName = new string(reader.ReadChars(APE_HEADER_FOOTER_NAME.Length));
                    headerFooterNameFound = true;
                }

                if (headerFooterName == APE_HEADER_FOOTER_NAME)
                {
                    // The position is just past the 8 name bytes, so subtracting them gives the
                    // header start.
                    _offsetInStream = _stream.Position - APE_HEADER_FOOTER_NAME.Length;

                    var version = reader.ReadInt32();
                    // LoadFromStream sets the final value of _tagExists after it reads the items.
                    if (version == 2000)
                    {
                        _tagExists = true;
                    }
                    else
                    {
                        _tagExists = false;
                    }

                    _tagSize = reader.ReadInt32();
                    if (headerFooterNameFound)
                    {
                        // In the shifted case the size grows by one, so Size also counts the extra
                        // byte.
                        ++_tagSize;
                    }

                    // The header's item count replaces the footer's for ReadIndividualFields.
                    _numberOfItems = reader.ReadInt32();

                    var flags = (uint)reader.ReadInt32();
                    // Bit 31 of the flags.
                    _hasHeader = ((flags & 0x80000000) >> 31) == 1;

                    // reserved
                    reader.ReadChars(8);

                    _validHeader = true;
                }
                else
                {
                    // Going back over the 8 name bytes and forward 32 lands where the items would
                    // start after a header; _hasHeader stays true, so LoadFromStream reads no
                    // items.
                    _stream.Seek(-APE_HEADER_FOOTER_NAME.Length, SeekOrigin.Current);
                    _stream.Seek(APE_FOOTER_SIZE, SeekOrigin.Current);
                    _offsetInStream = _stream.Position;
                    _tagExists = false;
                    _validHeader = false;
                }
            }
        }


        /// <summary>
        /// Reads 32 bytes at the current position; the reader is left open, so disposing it does
        /// not close the caller's stream. Only the name check decides _validFooter.
        /// </summary>
        private void ReadFooter(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.ASCII, true))
            {
                var footerName = new string(reader.ReadChars(APE_HEADER_FOOTER_NAME.Length));
                _validFooter = footerName == APE_HEADER_FOOTER_NAME;
                // The version is read past and not checked, so a footer of any version is
                // accepted.
                reader.ReadInt32();
                _tagSize = reader.ReadInt32();
                _numberOfItems = reader.ReadInt32();

                var flags = (uint)reader.ReadInt32();
                // Bit 31 of the flags; when set, LoadFromStream looks for a header before the
                // items.
                _hasHeader = ((flags & 0x80000000) >> 31) == 1;

                // reserved
                reader.ReadChars(8);
            }
        }

        /// <summary>
        /// For each of _numberOfItems items, a text frame is read first; if it reports a picture,
        /// the position goes back to the item start and the item is read again as an image frame.
        /// </summary>
        private void ReadIndividualFields()
        {
            for (var itemIndex = 0;
                itemIndex < _numberOfItems;
                itemIndex++)
            {
                var currentPosition = _stream.Position;

                var item = new APEv2TextFrame();
                item.LoadFromStream(_stream, false);
                if (item.IsPicture)
                {
                    // The text load has already consumed the item, so it must be reread from its
                    // start.
                    _stream.Position = currentPosition;
                    var picture = new APEv2ImageFrame();
                    picture.LoadFromStream(_stream, false);
                    // All images share this one key; Pictures and SetPictures find them by it.
                    picture.Key = "IMAGE";
                    _frameList.Add(picture);
                }
                else
                {
                    // Items with an empty key are dropped, but the stream has already moved past
                    // them.
                    if (!string.IsNullOrEmpty(item.Key))
                    {
                        _frameList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the content of the first item whose key matches case-insensitively; a missing or
        /// null key gives an empty string. If the match is an image item, the cast throws and the
        /// catch returns empty, so "IMAGE" reads as empty text.
        /// </summary>
        private string GetStringOrDefault(string key)
        {
            try
            {
                var field = _frameList.FirstOrDefault(k => k.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
                if (field != null)
                {
                    return ((APEv2TextFrame)field).Content;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// -1 marks a missing or non-numeric value: "7" gives 7, while "" or "7a" gives -1, so a
        /// stored "-1" cannot be told apart from a missing item. Parsing uses the current culture.
        /// </summary>
        private int GetIntOrDefault(string key)
        {
            if (int.TryParse(GetStringOrDefault(key), out var value))
            {
                return value;
            }

            return -1;
        }

        /// <summary>
        /// A missing or empty value gives a default ImDate; otherwise ImDate.Populate parses the
        /// text.
        /// </summary>
        private ImDate GetImDateOrDefault(string key)
        {
            var value = GetStringOrDefault(key);

            if (!string.IsNullOrEmpty(value))
            {
                var date = new ImDate();
                date.Populate(value);
                return date;
            }

            return new ImDate();
        }

        /// <summary>
        /// A missing value gives -1 for both parts, the sentinel that CurrentCd and TotalCds use to
        /// try their next key.
        /// </summary>
        private ImTrackNumber GetImTrackNumberOrDefault(string key)
        {
            var value = GetStringOrDefault(key);
            if (!string.IsNullOrEmpty(value))
            {
                var trackNumber = new ImTrackNumber();
                trackNumber.Populate(value);
                return trackNumber;
            }

            return new ImTrackNumber
            {
                Current = -1,
                Total = -1
            };
        }

        /// <summary>
        /// Counts the same frames that WriteIndividualFields writes (only those whose Exists is
        /// true), starting from 32 for the footer and leaving out the header, as LoadFromStream
        /// expects. A text item adds 8, plus its UTF-8 key bytes, plus 1, plus its content bytes:
        /// key "Title" with "Hello" adds 8+5+1+5 = 19, so a tag holding just that item has size 51.
        /// </summary>
        private int CalculateTagSize(out int numItems)
        {
            numItems = 0;
            var length = APE_FOOTER_SIZE;
            foreach (var frame in _frameList)
            {
                if (frame is APEv2TextFrame textFrame)
                {
                    if (frame.Exists)
                    {
                        length += 8 + Encoding.UTF8.GetByteCount(textFrame.Key) + 1 + Encoding.UTF8.GetByteCount(textFrame.Content);
                        numItems++;
                    }
                }
                else if (frame is APEv2ImageFrame pictureFrame)
                {
                    if (pictureFrame.Exists)
                    {
                        var typeString = TagHelpers.PictureTypeDisplayName(pictureFrame.PictureType);
                        // An image adds 8, plus the picture-type name bytes, plus 1, plus the
                        // description bytes, plus 1, plus the data length; an 11-byte type name,
                        // an empty description and 1000 data bytes add 1021.
                        length += 8 + Encoding.UTF8.GetByteCount(typeString) + 1 + Encoding.UTF8.GetByteCount(pictureFrame.Description) + 1 + pictureFrame.PictureData.Length;
                        numItems++;
                    }
                }
            }

            return length;
        }

        /// <summary>
        /// Writes the 32-byte header: name, version 2000, size and item count from
        /// CalculateTagSize, flags, then two zero integers that fill the 8 reserved bytes.
        /// </summary>
        private void WriteHeader(Stream stream)
        {
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                // This name is all ASCII, so UTF-8 here and ASCII in the footer give the same 8
                // bytes.
                var headerName = Encoding.UTF8.GetBytes(APE_HEADER_FOOTER_NAME);
                writer.Write(headerName, 0, headerName.Length);

                writer.Write(2000);
                var tagSize = CalculateTagSize(out var numItems);

                writer.Write(tagSize);
                writer.Write(numItems);

                uint flags = 0x80000000;
                // The header sets one flag bit more than the footer; apart from position, this is
                // the only difference between the two blocks.
                flags += 0x20000000;

                writer.Write(flags);
                writer.Write(0);
                writer.Write(0);
            }
        }

        /// <summary>
        /// Writes exactly the frames that CalculateTagSize counts, using the same Exists filter, so
        /// the size in header and footer matches the bytes between them.
        /// </summary>
        private void WriteIndividualFields(Stream stream)
        {
            foreach (var frame in _frameList)
            {
                if (frame is APEv2TextFrame textFrame)
                {
                    if (frame.Exists)
                    {
                        textFrame.SaveToStream(stream);
                    }
                }
                else if (frame is APEv2ImageFrame pictureFrame)
                {
                    if (pictureFrame.Exists)
                    {
                        pictureFrame.SaveToStream(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Same layout as the header with only bit 31 set; CalculateTagSize runs again, so the list
        /// must not change between the two writes.
        /// </summary>
        private void WriteFooter(Stream stream)
        {
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                var headerName = Encoding.ASCII.GetBytes(APE_HEADER_FOOTER_NAME);
                writer.Write(headerName, 0, headerName.Length);

                writer.Write(2000);
                var tagSize = CalculateTagSize(out var numItems);
                writer.Write(tagSize);
                writer.Write(numItems);

                // Bit 31 tells ReadFooter that a header precedes the items.
                uint flags = 0x80000000;
                writer.Write(flags);
                writer.Write(0);
                writer.Write(0);
            }
        }

        /// <summary>
        /// Writes at the stream's current position without seeking or truncating, so the caller
        /// must position the stream, and bytes already past the written tag are not removed.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            WriteHeader(stream);
            WriteIndividualFields(stream);
            WriteFooter(stream);
        }

        /// <summary>
        /// Blanks every text item whose key is not in the list; the blanked items and all image
        /// items stay in the list.
        /// </summary>
        public void ClearAllExceptReplayGain()
        {
            var exceptFields = new List<string>(6)
            {
                "REPLAYGAIN_ALBUM_GAIN",
                "REPLAYGAIN_ALBUM_PEAK",
                "REPLAYGAIN_TRACK_GAIN",
                "REPLAYGAIN_TRACK_PEAK",
                "MP3GAIN_ALBUM_MINMAX",
                "MP3GAIN_MINMAX"
            };

            foreach (var frame in _frameList)
            {
                // Upper-casing the key makes the match against the upper-case list
                // case-insensitive.
                if (exceptFields.IndexOf(frame.Key.ToUpperInvariant()) == -1)
                {
                    if (frame is APEv2TextFrame textFrame)
                    {
                        textFrame.Content = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Empties items and ratings and marks the tag absent; size, offset and header flags keep
        /// their values, but Size reports 0 while Exists is false.
        /// </summary>
        public void Clear()
        {
            _frameList.Clear();
            _ratingsList.Clear();
            _tagExists = false;
        }

        #region Base Tag Property Implementations
        /// <summary>
        /// Set during a load and not reset by Clear.
        /// </summary>
        public long OffsetInStream => _offsetInStream;

        public bool Exists => _tagExists;

        public string Name => "APE";

        public string Version => "2.0";

        /// <summary>
        /// Items plus footer as read, without the header; 0 when no tag was loaded.
        /// </summary>
        public long Size => Exists ? _tagSize : 0;
        #endregion Base Tag Property Implementations

        #region ITagPropertyGetter Implementations

        public string Artist => GetStringOrDefault("Artist");

        public string Title => GetStringOrDefault("Title");

        public string Album => GetStringOrDefault("Album");

        public string Comment => GetStringOrDefault("Comment");

        public string Genre => GetStringOrDefault("Genre");

        public string ISRC => GetStringOrDefault("ISRC");

        /// <summary>
        /// Getters like this one read the plain key first and fall back to its "H2_" twin only when
        /// the first is missing or empty. The matching setter writes only the plain key, so setting
        /// it to an empty string lets an "H2_" value show through again.
        /// </summary>
        public string Lyrics
        {
            get
            {
                var lyrics = GetStringOrDefault("Lyrics");
                if (string.IsNullOrEmpty(lyrics))
                {
                    lyrics = GetStringOrDefault("H2_Lyrics");
                }

                return lyrics;
            }
        }

        public string Subtitle => GetStringOrDefault("Subtitle");

        public string AlbumArtist
        {
            get
            {
                var value = GetStringOrDefault("AlbumArtist");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_AlbumArtist");
                }

                return value;
            }
        }

        public string Remix
        {
            get
            {
                var value = GetStringOrDefault("Remix");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Remix");
                }

                return value;
            }
        }

        public string ArtistSortOrder
        {
            get
            {
                var value = GetStringOrDefault("ArtistSortOrder");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_ArtistSortOrder");
                }

                return value;
            }
        }

        public string AlbumSortOrder
        {
            get
            {
                var value = GetStringOrDefault("AlbumSortOrder");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_AlbumSortOrder");
                }

                return value;
            }
        }

        public string TitleSortOrder
        {
            get
            {
                var value = GetStringOrDefault("TitleSortOrder");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_TitleSortOrder");
                }

                return value;
            }
        }

        public string BandOrchestra
        {
            get
            {
                var value = GetStringOrDefault("BandOrchestra");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_BandOrchestra");
                }

                return value;
            }
        }

        /// <summary>
        /// Reads the key "Bibliography", the same key that SetBiography writes.
        /// </summary>
        public string Biography => GetStringOrDefault("Bibliography");

        /// <summary>
        /// Tries "BPM", then "MM/BPM", then "WM/BPM"; SetBpm writes only "BPM".
        /// </summary>
        public string Bpm
        {
            get
            {
                var value = GetStringOrDefault("BPM");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("MM/BPM");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("WM/BPM");
                }

                return value;
            }
        }

        public string Composer => GetStringOrDefault("Composer");

        public string Conductor => GetStringOrDefault("Conductor");

        public string Copyright => GetStringOrDefault("Copyright");

        public string EncodedBy
        {
            get
            {
                var value = GetStringOrDefault("EncodedBy");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_EncodedBy");
                }

                return value;
            }
        }

        public string Lyricist
        {
            get
            {
                var value = GetStringOrDefault("Lyricist");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Lyricist");
                }

                return value;
            }
        }

        public string Mood
        {
            get
            {
                var value = GetStringOrDefault("Mood");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Mood");
                }

                return value;
            }
        }

        public string OriginalFilename
        {
            get
            {
                var value = GetStringOrDefault("OriginalFilename");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_OriginalFilename");
                }

                return value;
            }
        }

        public string Preference
        {
            get
            {
                var value = GetStringOrDefault("Preference");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Preference");
                }

                return value;
            }
        }

        public string Publisher => GetStringOrDefault("Publisher");

        public string Situation
        {
            get
            {
                var value = GetStringOrDefault("Situation");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Situation");
                }

                return value;
            }
        }

        /// <summary>
        /// Stored under "Record Location" for both read and write.
        /// </summary>
        public string Studio => GetStringOrDefault("Record Location");

        public string Tempo
        {
            get
            {
                var value = GetStringOrDefault("Tempo");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Tempo");
                }

                return value;
            }
        }

        public string OriginalTitle
        {
            get
            {
                var value = GetStringOrDefault("OriginalTitle");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_OriginalTitle");
                }
                return value;
            }
        }

        public string OriginalArtist
        {
            get
            {
                var value = GetStringOrDefault("OriginalArtist");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_OriginalArtist");
                }

                return value;
            }
        }

        public string ArtistUrl
        {
            get
            {
                var value = GetStringOrDefault("ArtistURL");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_ArtistURL");
                }

                return value;
            }
        }

        public string AudioFileUrl
        {
            get
            {
                var value = GetStringOrDefault("AudioFileURL");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_AudioFileURL");
                }

                return value;
            }
        }

        public string OriginalLyricist
        {
            get
            {
                var value = GetStringOrDefault("OriginalLyricist");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_OriginalLyricist");
                }

                return value;
            }
        }

        public string Language => GetStringOrDefault("Language");

        public string PartOfSeries
        {
            get
            {
                var value = GetStringOrDefault("PartOfSeries");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_PartOfSeries");
                }

                return value;
            }
        }

        /// <summary>
        /// Read and written only under the "H2_" key.
        /// </summary>
        public string Subtracks => GetStringOrDefault("H2_Subtracks");

        /// <summary>
        /// Parses the "Track" item on each call; both properties return -1 when it is missing.
        /// </summary>
        public int CurrentTrack => GetImTrackNumberOrDefault("Track").Current;

        public int TotalTracks => GetImTrackNumberOrDefault("Track").Total;

        /// <summary>
        /// Tries "CD", then "Discnumber", then "H2_CD", moving on while Current is -1; SetCd writes
        /// only "CD". TotalCds applies the same chain to Total, so the two values can come from
        /// different items.
        /// </summary>
        public int CurrentCd
        {
            get
            {
                var value = GetImTrackNumberOrDefault("CD");
                if (value.Current == -1)
                {
                    value = GetImTrackNumberOrDefault("Discnumber");
                }

                if (value.Current == -1)
                {
                    value = GetImTrackNumberOrDefault("H2_CD");
                }

                return value.Current;
            }
        }

        public int TotalCds
        {
            get
            {
                var value = GetImTrackNumberOrDefault("CD");
                if (value.Total == -1)
                {
                    value = GetImTrackNumberOrDefault("Discnumber");
                }

                if (value.Total == -1)
                {
                    value = GetImTrackNumberOrDefault("H2_CD");
                }

                return value.Total;
            }
        }

        /// <summary>
        /// Computed by the helper from the loaded rating list and the bound settings, not from the
        /// current "H2_Rating" text.
        /// </summary>
        public int Rating => ValviDexHelpers.GetRatingFromList(_iimTagSettings, _ratingsList);

        public IEnumerable<IId3V2POPMFrame> Ratings => _ratingsList;

        /// <summary>
        /// -1 means that neither key holds an integer.
        /// </summary>
        public int Obscure
        {
            get
            {
                var value = GetIntOrDefault("Obscure");
                if (value == -1)
                {
                    value = GetIntOrDefault("H2_Obscure");
                }

                return value;
            }
        }

        public string AlbumSubtitle
        {
            get
            {
                var value = GetStringOrDefault("SetSubtitle");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_SetSubtitle");
                }

                return value;
            }
        }

        public string Media
        {
            get
            {
                var value = GetStringOrDefault("Media");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Media");
                }

                return value;
            }
        }

        public string SoftwareSettings
        {
            get
            {
                var value = GetStringOrDefault("SoftwareSettings");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_SoftwareSettings");
                }

                return value;
            }
        }

        /// <summary>
        /// The fallback key "H2_AlbumArtistSO" has a different suffix from the main key.
        /// </summary>
        public string AlbumArtistSortOrder
        {
            get
            {
                var value = GetStringOrDefault("AlbumArtistSort");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_AlbumArtistSO");
                }

                return value;
            }
        }

        /// <summary>
        /// Tries the mapper's key when a mapper is bound, then "Custom1", then "H2_Custom1"; a null
        /// mapper key matches nothing and falls through. The other nine custom fields follow the
        /// same pattern with their own numbers.
        /// </summary>
        public string CustomTagField1
        {
            get
            {
                var value = string.Empty;
                if (_customFieldMapper != null)
                {
                    value = GetStringOrDefault(_customFieldMapper.CustomFieldMap1);
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("Custom1");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Custom1");
                }

                return value;
            }
        }

        public string CustomTagField2
        {
            get
            {
                var value = string.Empty;
                if (_customFieldMapper != null)
                {
                    value = GetStringOrDefault(_customFieldMapper.CustomFieldMap2);
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("Custom2");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Custom2");
                }
                return value;
            }
        }

        public string CustomTagField3
        {
            get
            {
                var value = string.Empty;
                if (_customFieldMapper != null)
                {
                    value = GetStringOrDefault(_customFieldMapper.CustomFieldMap3);
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("Custom3");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Custom3");
                }

                return value;
            }
        }

        public string CustomTagField4
        {
            get
            {
                var value = string.Empty;
                if (_customFieldMapper != null)
                {
                    value = GetStringOrDefault(_customFieldMapper.CustomFieldMap4);
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("Custom4");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Custom4");
                }

                return value;
            }
        }

        public string CustomTagField5
        {
            get
            {
                var value = string.Empty;
                if (_customFieldMapper != null)
                {
                    value = GetStringOrDefault(_customFieldMapper.CustomFieldMap5);
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("Custom5");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Custom5");
                }

                return value;
            }
        }

        public string CustomTagField6
        {
            get
            {
                var value = string.Empty;
                if (_customFieldMapper != null)
                {
                    value = GetStringOrDefault(_customFieldMapper.CustomFieldMap6);
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("Custom6");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Custom6");
                }

                return value;
            }
        }

        public string CustomTagField7
        {
            get
            {
                var value = string.Empty;
                if (_customFieldMapper != null)
                {
                    value = GetStringOrDefault(_customFieldMapper.CustomFieldMap7);
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("Custom7");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Custom7");
                }

                return value;
            }
        }

        public string CustomTagField8
        {
            get
            {
                var value = string.Empty;
                if (_customFieldMapper != null)
                {
                    value = GetStringOrDefault(_customFieldMapper.CustomFieldMap8);
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("Custom8");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Custom8");
                }

                return value;
            }
        }

        public string CustomTagField9
        {
            get
            {
                var value = string.Empty;
                if (_customFieldMapper != null)
                {
                    value = GetStringOrDefault(_customFieldMapper.CustomFieldMap9);
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("Custom9");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Custom9");
                }

                return value;
            }
        }

        public string CustomTagField10
        {
            get
            {
                var value = string.Empty;
                if (_customFieldMapper != null)
                {
                    value = GetStringOrDefault(_customFieldMapper.CustomFieldMap10);
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("Custom10");
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_Custom10");
                }

                return value;
            }
        }

        public string InitialKey => GetStringOrDefault("InitialKey");

        public string Albumversion => GetStringOrDefault("AlbumVersion");

        public string ContentGroupDescription
        {
            get
            {
                var value = GetStringOrDefault("ContentGroupDescription");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_ContentGroupDescription");
                }

                return value;
            }
        }

        public string CommercialUrl
        {
            get
            {
                var value = GetStringOrDefault("CommercialURL");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_CommercialURL");
                }

                return value;
            }
        }

        public string RadioStationUrl
        {
            get
            {
                var value = GetStringOrDefault("RadioStationURL");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_RadioStationURL");
                }

                return value;
            }
        }

        public string PublisherUrl
        {
            get
            {
                var value = GetStringOrDefault("PublisherURL");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_PublisherURL");
                }

                return value;
            }
        }

        public string InvolvedPeoples => GetStringOrDefault("H2_TIPL");

        public string MusicianCreditsList => GetStringOrDefault("H2_TMCL");

        public string Owner
        {
            get
            {
                var value = GetStringOrDefault("FileOwner");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_FileOwner");
                }

                return value;
            }
        }

        public string ProducedNotice
        {
            get
            {
                var value = GetStringOrDefault("ProducedNotice");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_ProducedNotice");
                }

                return value;
            }
        }

        public string CatalogNumber
        {
            get
            {
                var value = GetStringOrDefault("CatalogNumber");
                if (string.IsNullOrEmpty(value))
                {
                    value = GetStringOrDefault("H2_CatalogNumber");
                }

                return value;
            }
        }

        public string MultipleArtists => GetStringOrDefault("H2_MultipleArtists");

        public string Puid => GetStringOrDefault("Musicip_Puid");

        public string MusicBrainzArtistId => GetStringOrDefault("Musicbrainz_Artistid");

        public string MusicBrainzAlbumId => GetStringOrDefault("Musicbrainz_Albumid");

        // N.B. Musicbrainz_Trackid is the Recording ID, NOT the track ID. 
        public string MusicBrainzRecordingId => GetStringOrDefault("Musicbrainz_Trackid");

        public string DiscogsReleaseId => GetStringOrDefault("Discogs_ReleaseId");

        public string DiscogsArtistId => GetStringOrDefault("Discogs_ArtistId");

        public string CdSubtitle => GetStringOrDefault("CD Subtitle");

        public string AcoustIdFingerprint => GetStringOrDefault("Acoustid_Fingerprint");

        public string AcoustId => GetStringOrDefault("Acoustid");

        public string AccurateRipId => GetStringOrDefault("AccurateRipDiscID");

        /// <summary>
        /// A missing or non-numeric item gives -1, which the byte cast turns into 255 in the
        /// default unchecked context before the enum cast.
        /// </summary>
        public ReleaseTypes ReleaseType => (ReleaseTypes)(byte)GetIntOrDefault("ReleaseType");

        /// <summary>
        /// The text is parsed by the helper; SetQuality stores the enum's integer value.
        /// </summary>
        public TrackQuality Quality => ValviDexHelpers.GetTrackQuality(GetStringOrDefault("Quality"));

        /// <summary>
        /// Builds a new list on every call, mapping each image item to a new ImPictureFrame.
        /// </summary>
        public List<ImPictureFrame> Pictures
        {
            get
            {
                // Exact, case-sensitive key match, unlike the case-insensitive text lookups.
                var imageFrames = _frameList.Where(k => k.Key == "IMAGE");

                var frames = new List<ImPictureFrame>();
                foreach (APEv2ImageFrame frame in imageFrames)
                {
                    frames.Add(frame.MapToImPictureFrame());
                }

                return frames;
            }
        }

        public ImDate OriginalRecordingDate => GetImDateOrDefault("OriginalRecordingDate");

        public ImDate RecordingDate => GetImDateOrDefault("Record Date");

        /// <summary>
        /// Only the year is read, as an integer from "H2_TaggingTime"; a missing or non-integer
        /// value gives year -1.
        /// </summary>
        public ImDate TaggingTime => new ImDate { Year = GetIntOrDefault("H2_TaggingTime") };

        public ImDate ReleaseDate => GetImDateOrDefault("ReleaseYear");

        /// <summary>
        /// Read with the invariant culture; an absent or unparseable item gives 0.
        /// </summary>
        public float Temperature =>
            float.TryParse(GetStringOrDefault("Temperature"), NumberStyles.Float, CultureInfo.InvariantCulture, out var temperature)
                ? temperature
                : 0f;
        #endregion ITagPropertyGetter Getter Implementations

        #region ITagPropertySetter Implementations
        private void SetString(string key, string content)
        {
            // Keys match case-insensitively, as in reads, so a stored key that differs only in
            // case is updated in place and keeps its stored case.
            var field = _frameList.FirstOrDefault(k => k.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
            if (field != null)
            {
                ((APEv2TextFrame)field).Content = content;
            }
            else
            {
                // A key with no match is appended, so its item is written after all loaded items.
                var newFrame = new APEv2TextFrame
                {
                    Key = key,
                    Content = content
                };

                _frameList.Add(newFrame);
            }
        }

        private void SetInt(string key, int value)
        {
            // Formats with the current culture, which matches the culture GetIntOrDefault parses
            // with.
            SetString(key, value.ToString());
        }

        public void SetArtist(string artist)
        {
            SetString("Artist", artist);
        }

        public void SetTitle(string title)
        {
            SetString("Title", title);
        }

        public void SetAlbum(string album)
        {
            SetString("Album", album);
        }

        public void SetComment(string comment)
        {
            SetString("Comment", comment);
        }

        public void SetGenre(string genre)
        {
            SetString("Genre", genre);
        }

        public void SetIsrc(string isrc)
        {
            SetString("ISRC", isrc);
        }

        public void SetLyrics(string lyrics)
        {
            SetString("Lyrics", lyrics);
        }

        public void SetSubtitle(string subtitle)
        {
            SetString("Subtitle", subtitle);
        }

        public void SetAlbumArtist(string albumArtist)
        {
            SetString("AlbumArtist", albumArtist);
        }

        public void SetRemix(string remix)
        {
            SetString("Remix", remix);
        }

        public void SetArtistSortOrder(string artistSortOrder)
        {
            SetString("ArtistSortOrder", artistSortOrder);
        }

        public void SetAlbumSortOrder(string albumSortOrder)
        {
            SetString("AlbumSortOrder", albumSortOrder);
        }

        public void SetTitleSortOrder(string titleSortOrder)
        {
            SetString("TitleSortOrder", titleSortOrder);
        }

        public void SetBandOrchestra(string bandOrchestra)
        {
            SetString("BandOrchestra", bandOrchestra);
        }

        public void SetBiography(string biography)
        {
            SetString("Bibliography", biography);
        }

        public void SetBpm(string bpm)
        {
            SetString("BPM", bpm);
        }

        public void SetComposer(string composer)
        {
            SetString("Composer", composer);
        }

        public void SetConductor(string conductor)
        {
            SetString("Conductor", conductor);
        }

        public void SetCopyright(string copyright)
        {
            SetString("Copyright", copyright);
        }

        public void SetEncodedBy(string encodedBy)
        {
            SetString("EncodedBy", encodedBy);
        }

        public void SetLyricist(string lyricist)
        {
            SetString("Lyricist", lyricist);
        }

        public void SetMood(string mood)
        {
            SetString("Mood", mood);
        }

        public void SetOriginalFilename(string originalFilename)
        {
            SetString("OriginalFilename", originalFilename);
        }

        public void SetPreference(string preference)
        {
            SetString("Preference", preference);
        }

        public void SetPublisher(string publisher)
        {
            SetString("Publisher", publisher);
        }

        public void SetSituation(string situation)
        {
            SetString("Situation", situation);
        }

        public void SetStudio(string studio)
        {
            SetString("Record Location", studio);
        }

        public void SetTempo(string tempo)
        {
            SetString("Tempo", tempo);
        }

        /// <summary>
        /// Stored with two decimals and the invariant culture; 0 is stored as an empty item,
        /// which is not written.
        /// </summary>
        public void SetTemperature(float temperature)
        {
            SetString("Temperature", temperature == 0f ? string.Empty : temperature.ToString("F2", CultureInfo.InvariantCulture));
        }

        public void SetOriginalTitle(string originalTitle)
        {
            SetString("OriginalTitle", originalTitle);
        }

        public void SetOriginalArtist(string originalArtist)
        {
            SetString("OriginalArtist", originalArtist);
        }

        public void SetArtistUrl(string artistUrl)
        {
            SetString("ArtistURL", artistUrl);
        }

        public void SetAudioFileUrl(string audioFileUrl)
        {
            SetString("AudioFileURL", audioFileUrl);
        }

        public void SetOriginalLyricist(string originalLyricist)
        {
            SetString("OriginalLyricist", originalLyricist);
        }

        public void SetLanguage(string language)
        {
            SetString("Language", language);
        }

        public void SetPartOfSeries(string partOfSeries)
        {
            SetString("PartOfSeries", partOfSeries);
        }

        public void SetSubtracks(string subtracks)
        {
            SetString("H2_Subtracks", subtracks);
        }

        /// <summary>
        /// Formatting is delegated to ImTrackNumber with the bound settings, which are null before
        /// BindInterfaces.
        /// </summary>
        public void SetTrack(ImTrackNumber track)
        {
            SetString("Track", track.ContentAsString(_iimTagSettings));
        }

        public void SetCd(ImTrackNumber cd)
        {
            SetString("CD", cd.ContentAsString(_iimTagSettings));
        }

        /// <summary>
        /// Joins the ratings as "email=rating" pairs separated by ';', the format ConvertRatings
        /// parses: ("user", 196) and ("", 128) give "user=196;=128", which reads back as the same
        /// two frames. An empty sequence stores an empty string.
        /// </summary>
        public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
        {
            var ratingsTag = string.Empty;
            foreach (var frame in ratings)
            {
                ratingsTag += $"{frame.EMail}={frame.Rating}";
                ratingsTag += ";";
            }

            if (!string.IsNullOrEmpty(ratingsTag))
            {
                // Drops the ';' added after the last pair.
                ratingsTag = ratingsTag.Substring(0, ratingsTag.Length - 1);
            }

            // Only the text item changes; the loaded rating list is not rebuilt here.
            SetString("H2_Rating", ratingsTag);
        }

        public void SetObscure(int obscure)
        {
            SetInt("Obscure", obscure);
        }

        /// <summary>
        /// Stored as the enum's integer; the getter reads it back through a byte cast.
        /// </summary>
        public void SetReleaseType(ReleaseTypes releaseType)
        {
            SetInt("ReleaseType", (int)releaseType);
        }

        public void SetQuality(TrackQuality quality)
        {
            SetInt("Quality", (int)quality);
        }

        public void SetAlbumSubtitle(string albumSubtitle)
        {
           SetString("SetSubtitle", albumSubtitle);
        }

        public void SetMedia(string media)
        {
            SetString("Media", media);
        }

        public void SetSoftwareSettings(string softwareSettings)
        {
            SetString("SoftwareSettings", softwareSettings);
        }

        public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
        {
            SetString("AlbumArtistSort", albumArtistSortOrder);
        }

        /// <summary>
        /// Writes under the mapper's key when a mapper is bound and its key is non-empty, otherwise
        /// under "Custom1"; the other custom setters do the same with their numbers. Only one key
        /// is written, so an existing "H2_Custom1" item stays as it is.
        /// </summary>
        public void SetCustomTagField1(string customTagField1)
        {
            var fieldKey = "Custom1";
            if (_customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(_customFieldMapper.CustomFieldMap1))
                {
                    fieldKey = _customFieldMapper.CustomFieldMap1;
                }
            }

            SetString(fieldKey, customTagField1);
        }

        public void SetCustomTagField2(string customTagField2)
        {
            var fieldKey = "Custom2";
            if (_customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(_customFieldMapper.CustomFieldMap2))
                {
                    fieldKey = _customFieldMapper.CustomFieldMap2;
                }
            }

            SetString(fieldKey, customTagField2);
        }

        public void SetCustomTagField3(string customTagField3)
        {
            var fieldKey = "Custom3";
            if (_customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(_customFieldMapper.CustomFieldMap3))
                {
                    fieldKey = _customFieldMapper.CustomFieldMap3;
                }
            }

            SetString(fieldKey, customTagField3);
        }

        public void SetCustomTagField4(string customTagField4)
        {
            var fieldKey = "Custom4";
            if (_customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(_customFieldMapper.CustomFieldMap4))
                {
                    fieldKey = _customFieldMapper.CustomFieldMap4;
                }
            }

            SetString(fieldKey, customTagField4);
        }

        public void SetCustomTagField5(string customTagField5)
        {
            var fieldKey = "Custom5";
            if (_customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(_customFieldMapper.CustomFieldMap5))
                {
                    fieldKey = _customFieldMapper.CustomFieldMap5;
                }
            }

            SetString(fieldKey, customTagField5);
        }

        public void SetCustomTagField6(string customTagField6)
        {
            var fieldKey = "Custom6";
            if (_customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(_customFieldMapper.CustomFieldMap6))
                {
                    fieldKey = _customFieldMapper.CustomFieldMap6;
                }
            }

            SetString(fieldKey, customTagField6);
        }

        public void SetCustomTagField7(string customTagField7)
        {
            var fieldKey = "Custom7";
            if (_customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(_customFieldMapper.CustomFieldMap7))
                {
                    fieldKey = _customFieldMapper.CustomFieldMap7;
                }
            }

            SetString(fieldKey, customTagField7);
        }

        public void SetCustomTagField8(string customTagField8)
        {
            var fieldKey = "Custom8";
            if (_customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(_customFieldMapper.CustomFieldMap8))
                {
                    fieldKey = _customFieldMapper.CustomFieldMap8;
                }
            }

            SetString(fieldKey, customTagField8);
        }

        public void SetCustomTagField9(string customTagField9)
        {
            var fieldKey = "Custom9";
            if (_customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(_customFieldMapper.CustomFieldMap9))
                {
                    fieldKey = _customFieldMapper.CustomFieldMap9;
                }
            }

            SetString(fieldKey, customTagField9);
        }

        public void SetCustomTagField10(string customTagField10)
        {
            var fieldKey = "Custom10";
            if (_customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(_customFieldMapper.CustomFieldMap10))
                {
                    fieldKey = _customFieldMapper.CustomFieldMap10;
                }
            }

            SetString(fieldKey, customTagField10);
        }

        public void SetInitialKey(string initialKey)
        {
            SetString("InitialKey", initialKey);
        }

        public void SetAlbumversion(string albumversion)
        {
            SetString("AlbumVersion", albumversion);
        }

        public void SetContentGroupDescription(string contentGroupDescription)
        {
            SetString("ContentGroupDescription", contentGroupDescription);
        }

        public void SetCommercialUrl(string commercialUrl)
        {
            SetString("CommercialURL", commercialUrl);
        }

        public void SetRadioStationUrl(string radioStationUrl)
        {
            SetString("RadioStationURL", radioStationUrl);
        }

        public void SetPublisherUrl(string publisherUrl)
        {
            SetString("PublisherURL", publisherUrl);
        }

        public void SetInvolvedPeoples(string involvedPeoples)
        {
            SetString("H2_TIPL", involvedPeoples);
        }

        public void SetMusicianCreditsList(string musicianCreditsList)
        {
            SetString("H2_TMCL", musicianCreditsList);
        }

        public void SetOwner(string owner)
        {
            SetString("FileOwner", owner);
        }

        public void SetProducedNotice(string producedNotice)
        {
            SetString("ProducedNotice", producedNotice);
        }

        public void SetCatalogNumber(string catalogNumber)
        {
            SetString("CatalogNumber", catalogNumber);
        }

        public void SetMultipleArtists(string multipleArtists)
        {
            SetString("H2_MultipleArtists", multipleArtists);
        }

        public void SetOriginalRecordingDate(ImDate originalRecordingDate)
        {
            SetString("OriginalRecordingDate", ValviDexHelpers.GetDateTimeStringForSave(originalRecordingDate));
        }

        public void SetRecordingDate(ImDate recordingDate)
        {
            SetString("Record Date", ValviDexHelpers.GetDateTimeStringForSave(recordingDate));
        }

        /// <summary>
        /// Stores the helper's date text, while the getter parses an integer year, so the getter
        /// reads it back only when that text is a plain integer.
        /// </summary>
        public void SetTaggingTime(ImDate taggingTime)
        {
            SetString("H2_TaggingTime", ValviDexHelpers.GetDateTimeStringForSave(taggingTime));
        }

        public void SetReleaseDate(ImDate releaseDate)
        {
            SetString("ReleaseYear", ValviDexHelpers.GetDateTimeStringForSave(releaseDate));
        }

        public void SetPuid(string puid)
        {
            SetString("Musicip_Puid", puid);
        }

        public void SetMusicBrainzArtistId(string musicBrainzArtistId)
        {
            SetString("Musicbrainz_Artistid", musicBrainzArtistId);
        }

        public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
        {
            SetString("Musicbrainz_Albumid", musicBrainzAlbumId);
        }

        // N.B. Musicbrainz_Trackid is the Recording ID, NOT the track ID. 
        public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
        {
            SetString("Musicbrainz_Trackid", musicBrainzRecordingId);
        }

        public void SetDiscogsReleaseId(string id)
        {
            SetString("Discogs_ReleaseId", id);
        }

        public void SetDiscogsArtistId(string id)
        {
            SetString("Discogs_ArtistId", id);
        }

        public void SetCdSubtitle(string id)
        {
            SetString("CD Subtitle", id);
        }

        public void SetAcoustIdFingerprint(string acoustIdFingerprint)
        {
            SetString("Acoustid_Fingerprint", acoustIdFingerprint);
        }

        public void SetAcoustId(string acoustId)
        {
            SetString("Acoustid", acoustId);
        }

        public void SetAccurateRipId(string accurateRipId)
        {
            SetString("AccurateRipDiscID", accurateRipId);
        }

        /// <summary>
        /// Replaces all image items: existing ones are removed by exact key, then each picture with
        /// at least one data byte is added as a new "IMAGE" frame, and pictures with null or empty
        /// data are dropped. An empty list removes every picture.
        /// </summary>
        public void SetPictures(List<ImPictureFrame> pictures)
        {
            //Clear exiting pictures
            _frameList.RemoveAll(k => k.Key == "IMAGE");

            //Add Pictures
            foreach (var picture in pictures)
            {
                if (picture.Data != null && picture.Data.Length > 0)
                {
                    var frame = new APEv2ImageFrame
                    {
                        Key = "IMAGE"
                    };
                    frame.MapFromImPictureFrame(picture);
                    _frameList.Add(frame);
                }
            }
        }
        #endregion ITagPropertySetter Setter Implementations

        #region ITagDictionary
        /// <summary>
        /// Lists only text items, in list order and including blank ones; images are left out.
        /// </summary>
        public List<PlainTagFrame> Frames
        {
            get
            {
                var frames = new List<PlainTagFrame>();

                foreach (var field in _frameList)
                {
                    if (field is APEv2TextFrame textFrame)
                    {
                        frames.Add(new PlainTagFrame(field.Key, textFrame.Content, false));
                    }
                }

                return frames;
            }
        }
        #endregion ITagDictionary

        #region Additional Utility Methods

        /// <summary>
        /// True only after a load that found the tag name at the expected header position.
        /// </summary>
        public bool ValidHeader => _validHeader;

        #endregion Additional Utility Methods
    }
}
