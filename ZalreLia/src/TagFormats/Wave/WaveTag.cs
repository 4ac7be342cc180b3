/*
 * The tag held in a WAV file's RIFF "LIST" chunk of type "INFO". Each field is a sub-chunk: a
 * 4-character id from WaveConstants, a little-endian size and NUL-terminated UTF-8 text, padded
 * to an even length. LoadFromStream starts just after "INFO" and reads ListSize - 4 bytes of
 * sub-chunks; an "id3 " sub-chunk is not a field, only its data position is kept in Id3V2Pos.
 * SaveToStream writes the sub-chunks alone and Size counts exactly those bytes, so the caller
 * writes "LIST", Size + 4 and "INFO" in front. Fields that INFO has no id for (MusicBrainz,
 * Discogs, AcoustId, AccurateRip, CD subtitle, pictures) are kept in memory only, for the getters;
 * on save the "id3 " chunk carries them.
 */
using System.Globalization;
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;
using ZalreLia.Interfaces;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats.Wave;

public class WaveTag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
{
    /// <summary>
    /// One INFO sub-chunk: its id and its text without the NUL terminator.
    /// </summary>
    private sealed class InfoField
    {
        public string Id;
        public string Content;
    }

    /// <summary>
    /// Every id a getter or setter of this class reads or writes. Sub-chunks with other ids are
    /// kept as they were read, and CopyNeededFields carries just those over.
    /// </summary>
    private static readonly HashSet<string> MappedIds = new()
    {
        WaveConstants.WAV_H2_ALBUM_ARTIST, WaveConstants.WAV_ARTIST_ID, WaveConstants.WAV_PUBLISHER,
        WaveConstants.WAV_COMMENT_ID, WaveConstants.WAV_H2_RELEASEYEAR, WaveConstants.WAV_GENRE_ID,
        WaveConstants.WAV_COMPOSER, WaveConstants.WAV_TITLE_ID, WaveConstants.WAV_ALBUM_ID,
        WaveConstants.WAV_ENCODING, WaveConstants.WAV_ISRC, WaveConstants.WAV_TRACKNUMBER_ID_ORG,
        WaveConstants.WAV_TRACKNUMBER_ID, WaveConstants.WAV_LYRICIST, WaveConstants.WAV_COPYRIGHT_ID,
        WaveConstants.WAV_RATING, WaveConstants.WAV_H2_LANGUAGE, WaveConstants.WAV_SOURCEMEDIA,
        WaveConstants.WAV_H2_PRODUCED_NOTICE, WaveConstants.WAV_STUDIO, WaveConstants.WAV_ENCODED_BY,
        WaveConstants.WAV_INITIALKEY, WaveConstants.WAV_LYRICS_ID, WaveConstants.WAV_SUBTITLE,
        WaveConstants.WAV_H2_ALBUM_ARTIST_SO, WaveConstants.WAV_REMIX_ID, WaveConstants.WAV_DISCNUMBER,
        WaveConstants.WAV_H2_RELEASETYPE, WaveConstants.WAV_H2_ALBUM_SORT_ORDER,
        WaveConstants.WAV_H2_ARTIST_SORT_ORDER, WaveConstants.WAV_H2_TITLE_SORT_ORDER,
        WaveConstants.WAV_BANDORCHESTRA, WaveConstants.WAV_H2_BIOGRAPHY, WaveConstants.WAV_BPM,
        WaveConstants.WAV_CONDUCTOR, WaveConstants.WAV_MOOD, WaveConstants.WAV_H2_MULTIPLE_ARTISTS,
        WaveConstants.WAV_H2_ORIGINAL_FILENAME, WaveConstants.WAV_H2_PREFERENCE,
        WaveConstants.WAV_H2_SITUATION, WaveConstants.WAV_H2_TEMPO, WaveConstants.WAV_H2_ORIGINAL_TITLE,
        WaveConstants.WAV_H2_OBSCURE, WaveConstants.WAV_H2_ORIGINAL_ARTIST, WaveConstants.WAV_H2_ARTIST_URL,
        WaveConstants.WAV_H2_AUDIO_FILE_URL, WaveConstants.WAV_H2_ORIGINAL_LYRICIST,
        WaveConstants.WAV_H2_PART_OF_SERIES, WaveConstants.WAV_H2_SUBTRACKS, WaveConstants.WAV_H2_TAGGING_TIME,
        WaveConstants.WAV_RECORDINGDATE, WaveConstants.WAV_H2_QUALITY, WaveConstants.WAV_H2_ALBUM_SUBTITLE,
        WaveConstants.WAV_H2_ORIGINAL_DATE_ID, WaveConstants.WAV_H2_COMMERCIAL_URL,
        WaveConstants.WAV_H2_CONTENT_GROUP_DESCRIPTION, WaveConstants.WAV_H2_OWNER,
        WaveConstants.WAV_H2_PUBLISHER_URL, WaveConstants.WAV_H2_RADIO_STATION_URL, WaveConstants.WAV_H2_TIPL,
        WaveConstants.WAV_H2_TMCL, WaveConstants.WAV_LABELNO, WaveConstants.WAV_H2_CUST1,
        WaveConstants.WAV_H2_CUST2, WaveConstants.WAV_H2_CUST3, WaveConstants.WAV_H2_CUST4,
        WaveConstants.WAV_H2_CUST5, WaveConstants.WAV_H2_CUST6, WaveConstants.WAV_H2_CUST7,
        WaveConstants.WAV_H2_CUST8, WaveConstants.WAV_H2_CUST9, WaveConstants.WAV_H2_CUST10,
        WaveConstants.WAV_ALBUM_VERSION, WaveConstants.WAV_PUID, WaveConstants.WAV_H2_TEMPERATURE
    };

    /// <summary>
    /// The ids whose content is a number: track, disc, rating, obscure, release type, quality and
    /// BPM. ClearWaveIntegerTags removes these.
    /// </summary>
    private static readonly string[] IntegerIds =
    {
        WaveConstants.WAV_TRACKNUMBER_ID, WaveConstants.WAV_TRACKNUMBER_ID_ORG, WaveConstants.WAV_DISCNUMBER,
        WaveConstants.WAV_RATING, WaveConstants.WAV_H2_OBSCURE, WaveConstants.WAV_H2_RELEASETYPE,
        WaveConstants.WAV_H2_QUALITY, WaveConstants.WAV_BPM
    };

    private const string ID3_ID = "id3";

    /// <summary>
    /// INFO sub-chunks in the order read or added; saving follows this order.
    /// </summary>
    private readonly List<InfoField> _fields = new();
    /// <summary>
    /// Values INFO has no id for, keyed by the getter's name. They are never written.
    /// </summary>
    private readonly Dictionary<string, string> _memoryFields = new();
    /// <summary>
    /// Rebuilt from the IRTD text on load and replaced by SetRating.
    /// </summary>
    private readonly List<Id3V2POPMFrame> _ratingsList = new();
    private List<ImPictureFrame> _pictures = new();

    private readonly IIMTagSettings _iimTagSettings;
    private readonly ICustomFieldMapper _customFieldMapper;
    private bool _exists;
    private long _offsetInStream;

    /// <summary>
    /// The settings are used for ratings and track-number text, the mapper for the custom field
    /// ids. Either may be null.
    /// </summary>
    public WaveTag(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
    {
        _iimTagSettings = iimTagSettings;
        _customFieldMapper = customFieldMapper;
    }

    /// <summary>
    /// The LIST chunk's size field. It counts the 4 "INFO" bytes, so the sub-chunks take
    /// ListSize - 4 bytes.
    /// </summary>
    public long ListSize { get; set; }

    /// <summary>
    /// When true, LoadFromStream adds the fields it reads to those already held instead of
    /// starting from an empty tag.
    /// </summary>
    public bool SkipClearFields { get; set; }

    public IValviDexLogger Logger { get; set; }

    /// <summary>
    /// Stream position of the data of an "id3 " sub-chunk inside the list, 0 when there is none.
    /// </summary>
    public long Id3V2Pos { get; private set; }

    /// <summary>
    /// Why the last load stopped early, or empty.
    /// </summary>
    public string Error { get; private set; } = string.Empty;

    #region Loading and saving

    /// <summary>
    /// Reads the sub-chunks from offset (seen from seekOrigin), which must be just after "INFO",
    /// up to ListSize - 4 bytes further on. An offset of 0 means the file has no INFO list, and
    /// nothing is read. A sub-chunk that runs past the list ends the read and sets Error; the
    /// fields read before it are kept.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0)
    {
        if (!SkipClearFields)
        {
            Clear();
        }

        _exists = false;
        Id3V2Pos = 0;
        Error = string.Empty;
        if (offset <= 0 || ListSize < 4)
        {
            return;
        }

        stream.Seek(offset, seekOrigin);
        _offsetInStream = stream.Position;
        _exists = true;
        var end = Math.Min(_offsetInStream + ListSize - 4, stream.Length);
        using var reader = new BinaryReader(stream, Encoding.Latin1, true);
        while (stream.Position + 8 <= end)
        {
            var id = Encoding.Latin1.GetString(reader.ReadBytes(4));
            var size = reader.ReadUInt32();
            var dataPosition = stream.Position;
            if (size > end - dataPosition)
            {
                Error = $"INFO sub-chunk {id} at {dataPosition - 8} is larger than the list ({size} bytes)";
                Logger?.Info($"{filename}: {Error}");
                break;
            }

            if (id.TrimEnd().Equals(ID3_ID, StringComparison.OrdinalIgnoreCase))
            {
                Id3V2Pos = dataPosition;
            }
            else
            {
                // An empty sub-chunk is dropped, the same as a field set to empty text.
                var content = Encoding.UTF8.GetString(reader.ReadBytes((int)size)).TrimEnd('\0');
                if (content.Length > 0)
                {
                    _fields.Add(new InfoField { Id = id, Content = content });
                }
            }

            stream.Position = dataPosition + size;
            // An odd size is followed by a pad byte; it is skipped only when it is a zero byte,
            // since some writers leave it out.
            if ((size & 1) == 1 && stream.Position < end && reader.ReadByte() != 0)
            {
                stream.Position -= 1;
            }
        }

        ConvertRatings();
    }

    private static int GetDataLength(InfoField field) => Encoding.UTF8.GetByteCount(field.Content) + 1;

    /// <summary>
    /// Writes every field with content as id, size, UTF-8 text, a NUL and a pad byte when the
    /// size is odd. The bytes written equal Size.
    /// </summary>
    public void SaveToStream(Stream stream)
    {
        using var writer = new BinaryWriter(stream, Encoding.UTF8, true);
        foreach (var field in _fields)
        {
            var length = GetDataLength(field);
            writer.Write(Encoding.Latin1.GetBytes(field.Id));
            writer.Write((uint)length);
            writer.Write(Encoding.UTF8.GetBytes(field.Content));
            writer.Write((byte)0);
            if ((length & 1) == 1)
            {
                writer.Write((byte)0);
            }
        }
    }

    /// <summary>
    /// Bytes of the sub-chunks alone: 8 for each header plus the text, its NUL and the pad byte.
    /// For example, IART "Abc" takes 8 + 4 = 12 bytes and INAM "Ab" takes 8 + 3 + 1 = 12.
    /// </summary>
    public long Size
    {
        get
        {
            long size = 0;
            foreach (var field in _fields)
            {
                var length = GetDataLength(field);
                size += 8 + length + (length & 1);
            }

            return size;
        }
    }

    public long OffsetInStream => _offsetInStream;

    /// <summary>
    /// True once a load found an INFO list, even an empty one. Setters do not change it.
    /// </summary>
    public bool Exists => _exists;

    public string Name => "RIFF INFO";

    public string Version => "1.0";

    #endregion Loading and saving

    #region Copy, clear and overlay

    /// <summary>
    /// Drops every field, rating and picture, and the Id3V2Pos and Error of the last load.
    /// </summary>
    public void Clear()
    {
        _fields.Clear();
        _memoryFields.Clear();
        _ratingsList.Clear();
        _pictures = new List<ImPictureFrame>();
        _exists = false;
        Id3V2Pos = 0;
        Error = string.Empty;
    }

    /// <summary>
    /// Removes the fields that hold numbers (track, disc, rating, obscure, release type, quality,
    /// BPM) and the ratings; text fields stay.
    /// </summary>
    public void ClearWaveIntegerTags()
    {
        foreach (var id in IntegerIds)
        {
            _fields.RemoveAll(f => f.Id == id);
        }

        _ratingsList.Clear();
    }

    /// <summary>
    /// Merges every INFO field of the source into this tag; fields only this tag has stay.
    /// </summary>
    public void CopyFrom(WaveTag source)
    {
        foreach (var field in source._fields)
        {
            SetString(field.Id, field.Content);
        }

        ConvertRatings();
    }

    /// <summary>
    /// Merges the source's fields that no getter reads, so they survive a save that fills the tag
    /// from another tag's getters.
    /// </summary>
    public void CopyNeededFields(WaveTag source)
    {
        foreach (var field in source._fields)
        {
            if (!MappedIds.Contains(field.Id))
            {
                SetString(field.Id, field.Content);
            }
        }
    }

    /// <summary>
    /// A copy of the INFO fields as read, for OverlayNativeFields.
    /// </summary>
    public List<KeyValuePair<string, string>> SnapshotFields()
        => _fields.Select(f => new KeyValuePair<string, string>(f.Id, f.Content)).ToList();

    /// <summary>
    /// Puts the snapshotted values back over whatever the setters wrote since, so values from the
    /// INFO list win over those copied in from an embedded ID3v2 tag. Fields the snapshot lacks
    /// keep the copied values.
    /// </summary>
    public void OverlayNativeFields(List<KeyValuePair<string, string>> fields)
    {
        foreach (var field in fields)
        {
            SetString(field.Key, field.Value);
        }

        if (fields.Any(f => f.Key == WaveConstants.WAV_RATING))
        {
            ConvertRatings();
        }
    }

    #endregion Copy, clear and overlay

    #region Field access

    private string GetString(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return string.Empty;
        }

        return _fields.FirstOrDefault(f => f.Id == id)?.Content ?? string.Empty;
    }

    /// <summary>
    /// Sets the first field with this id, or adds one at the end. Null or empty text removes
    /// every field with the id, so no empty sub-chunk is written.
    /// </summary>
    private void SetString(string id, string content)
    {
        if (string.IsNullOrEmpty(content))
        {
            _fields.RemoveAll(f => f.Id == id);
            return;
        }

        var field = _fields.FirstOrDefault(f => f.Id == id);
        if (field != null)
        {
            field.Content = content;
        }
        else
        {
            _fields.Add(new InfoField { Id = id, Content = content });
        }
    }

    /// <summary>
    /// -1 for a missing or non-numeric value.
    /// </summary>
    private int GetInt(string id) => int.TryParse(GetString(id), out var value) ? value : -1;

    /// <summary>
    /// Zero and negative values mean "not set" and remove the field.
    /// </summary>
    private void SetInt(string id, int value) => SetString(id, value > 0 ? value.ToString(CultureInfo.InvariantCulture) : null);

    private ImDate GetDate(string id)
    {
        var date = default(ImDate);
        var text = GetString(id);
        if (!string.IsNullOrEmpty(text))
        {
            date.Populate(text);
        }

        return date;
    }

    private void SetDate(string id, ImDate date) => SetString(id, ValviDexHelpers.GetDateTimeStringForSave(date));

    /// <summary>
    /// Both parts are -1 when the field is missing.
    /// </summary>
    private ImTrackNumber GetNumber(string id)
    {
        var number = new ImTrackNumber { Current = -1, Total = -1 };
        var text = GetString(id);
        if (!string.IsNullOrEmpty(text))
        {
            number.Populate(text);
        }

        return number;
    }

    /// <summary>
    /// TRKN is read first, then ITRK.
    /// </summary>
    private ImTrackNumber GetTrack()
    {
        var track = GetNumber(WaveConstants.WAV_TRACKNUMBER_ID);
        if (track.Current <= 0)
        {
            track = GetNumber(WaveConstants.WAV_TRACKNUMBER_ID_ORG);
        }

        return track;
    }

    private string GetMemory(string key) => _memoryFields.TryGetValue(key, out var value) ? value : string.Empty;

    private void SetMemory(string key, string value) => _memoryFields[key] = value ?? string.Empty;

    /// <summary>
    /// A mapped name is the field's id when it has the 4 characters an id needs, else the fixed
    /// HCF id is used. The getter reads the same id, so the pair always agrees.
    /// </summary>
    private static string CustomId(string mapped, string fixedId)
        => mapped is { Length: 4 } ? mapped : fixedId;

    private string GetCustom(string mapped, string fixedId) => GetString(CustomId(mapped, fixedId));

    private void SetCustom(string mapped, string fixedId, string value) => SetString(CustomId(mapped, fixedId), value);

    /// <summary>
    /// IRTD holds "email=rating" pairs separated by ';', as written by SetRating. An entry without
    /// '=' is a bare rating with an empty email; unparsable numbers give 0.
    /// </summary>
    private void ConvertRatings()
    {
        _ratingsList.Clear();
        _ratingsList.AddRange(ValviDexHelpers.ParseRatingPairs(GetString(WaveConstants.WAV_RATING)));
    }

    #endregion Field access

    #region ITagPropertyGetter Implementations

    public string Artist => GetString(WaveConstants.WAV_ARTIST_ID);
    public string Title => GetString(WaveConstants.WAV_TITLE_ID);
    public string Album => GetString(WaveConstants.WAV_ALBUM_ID);
    public string Comment => GetString(WaveConstants.WAV_COMMENT_ID);
    public string Genre => GetString(WaveConstants.WAV_GENRE_ID);
    public string ISRC => GetString(WaveConstants.WAV_ISRC);
    public string Lyrics => GetString(WaveConstants.WAV_LYRICS_ID);
    public string Subtitle => GetString(WaveConstants.WAV_SUBTITLE);
    public string AlbumArtist => GetString(WaveConstants.WAV_H2_ALBUM_ARTIST);
    public string Remix => GetString(WaveConstants.WAV_REMIX_ID);
    public string ArtistSortOrder => GetString(WaveConstants.WAV_H2_ARTIST_SORT_ORDER);
    public string AlbumSortOrder => GetString(WaveConstants.WAV_H2_ALBUM_SORT_ORDER);
    public string TitleSortOrder => GetString(WaveConstants.WAV_H2_TITLE_SORT_ORDER);
    public string BandOrchestra => GetString(WaveConstants.WAV_BANDORCHESTRA);
    public string Biography => GetString(WaveConstants.WAV_H2_BIOGRAPHY);
    public string Bpm => GetString(WaveConstants.WAV_BPM);
    public string Composer => GetString(WaveConstants.WAV_COMPOSER);
    public string Conductor => GetString(WaveConstants.WAV_CONDUCTOR);
    public string Copyright => GetString(WaveConstants.WAV_COPYRIGHT_ID);
    public string EncodedBy => GetString(WaveConstants.WAV_ENCODED_BY);
    public string Lyricist => GetString(WaveConstants.WAV_LYRICIST);
    public string Mood => GetString(WaveConstants.WAV_MOOD);
    public string OriginalFilename => GetString(WaveConstants.WAV_H2_ORIGINAL_FILENAME);
    public string Preference => GetString(WaveConstants.WAV_H2_PREFERENCE);
    public string Publisher => GetString(WaveConstants.WAV_PUBLISHER);
    public string Situation => GetString(WaveConstants.WAV_H2_SITUATION);
    public string Studio => GetString(WaveConstants.WAV_STUDIO);
    public string Tempo => GetString(WaveConstants.WAV_H2_TEMPO);
    public string OriginalTitle => GetString(WaveConstants.WAV_H2_ORIGINAL_TITLE);
    public string OriginalArtist => GetString(WaveConstants.WAV_H2_ORIGINAL_ARTIST);
    public string ArtistUrl => GetString(WaveConstants.WAV_H2_ARTIST_URL);
    public string AudioFileUrl => GetString(WaveConstants.WAV_H2_AUDIO_FILE_URL);
    public string OriginalLyricist => GetString(WaveConstants.WAV_H2_ORIGINAL_LYRICIST);
    public string Language => GetString(WaveConstants.WAV_H2_LANGUAGE);
    public string PartOfSeries => GetString(WaveConstants.WAV_H2_PART_OF_SERIES);
    public string Subtracks => GetString(WaveConstants.WAV_H2_SUBTRACKS);
    public int CurrentTrack => GetTrack().Current;
    public int TotalTracks => GetTrack().Total;
    public int CurrentCd => GetNumber(WaveConstants.WAV_DISCNUMBER).Current;
    public int TotalCds => GetNumber(WaveConstants.WAV_DISCNUMBER).Total;

    /// <summary>
    /// Picks one rating from the IRTD pairs the way the settings' user rules say.
    /// </summary>
    public int Rating => ValviDexHelpers.GetRatingFromList(_iimTagSettings, _ratingsList);

    public IEnumerable<IId3V2POPMFrame> Ratings => _ratingsList;
    public int Obscure => GetInt(WaveConstants.WAV_H2_OBSCURE);

    /// <summary>
    /// A missing value gives 0 (not set) rather than the -1 of the other integer getters.
    /// </summary>
    public ReleaseTypes ReleaseType
    {
        get
        {
            var value = GetInt(WaveConstants.WAV_H2_RELEASETYPE);
            return value > 0 ? (ReleaseTypes)(byte)value : default;
        }
    }

    public TrackQuality Quality => ValviDexHelpers.GetTrackQuality(GetString(WaveConstants.WAV_H2_QUALITY));
    public string AlbumSubtitle => GetString(WaveConstants.WAV_H2_ALBUM_SUBTITLE);
    public string Media => GetString(WaveConstants.WAV_SOURCEMEDIA);
    public string SoftwareSettings => GetString(WaveConstants.WAV_ENCODING);
    public string AlbumArtistSortOrder => GetString(WaveConstants.WAV_H2_ALBUM_ARTIST_SO);
    public string CustomTagField1 => GetCustom(_customFieldMapper?.CustomFieldMap1, WaveConstants.WAV_H2_CUST1);
    public string CustomTagField2 => GetCustom(_customFieldMapper?.CustomFieldMap2, WaveConstants.WAV_H2_CUST2);
    public string CustomTagField3 => GetCustom(_customFieldMapper?.CustomFieldMap3, WaveConstants.WAV_H2_CUST3);
    public string CustomTagField4 => GetCustom(_customFieldMapper?.CustomFieldMap4, WaveConstants.WAV_H2_CUST4);
    public string CustomTagField5 => GetCustom(_customFieldMapper?.CustomFieldMap5, WaveConstants.WAV_H2_CUST5);
    public string CustomTagField6 => GetCustom(_customFieldMapper?.CustomFieldMap6, WaveConstants.WAV_H2_CUST6);
    public string CustomTagField7 => GetCustom(_customFieldMapper?.CustomFieldMap7, WaveConstants.WAV_H2_CUST7);
    public string CustomTagField8 => GetCustom(_customFieldMapper?.CustomFieldMap8, WaveConstants.WAV_H2_CUST8);
    public string CustomTagField9 => GetCustom(_customFieldMapper?.CustomFieldMap9, WaveConstants.WAV_H2_CUST9);
    public string CustomTagField10 => GetCustom(_customFieldMapper?.CustomFieldMap10, WaveConstants.WAV_H2_CUST10);
    public string InitialKey => GetString(WaveConstants.WAV_INITIALKEY);
    public string Albumversion => GetString(WaveConstants.WAV_ALBUM_VERSION);
    public string ContentGroupDescription => GetString(WaveConstants.WAV_H2_CONTENT_GROUP_DESCRIPTION);
    public string CommercialUrl => GetString(WaveConstants.WAV_H2_COMMERCIAL_URL);
    public string RadioStationUrl => GetString(WaveConstants.WAV_H2_RADIO_STATION_URL);
    public string PublisherUrl => GetString(WaveConstants.WAV_H2_PUBLISHER_URL);
    public string InvolvedPeoples => GetString(WaveConstants.WAV_H2_TIPL);
    public string MusicianCreditsList => GetString(WaveConstants.WAV_H2_TMCL);
    public string Owner => GetString(WaveConstants.WAV_H2_OWNER);
    public string ProducedNotice => GetString(WaveConstants.WAV_H2_PRODUCED_NOTICE);
    public string CatalogNumber => GetString(WaveConstants.WAV_LABELNO);
    public string MultipleArtists => GetString(WaveConstants.WAV_H2_MULTIPLE_ARTISTS);
    public string Puid => GetString(WaveConstants.WAV_PUID);
    public string MusicBrainzArtistId => GetMemory(nameof(MusicBrainzArtistId));
    public string MusicBrainzAlbumId => GetMemory(nameof(MusicBrainzAlbumId));
    public string MusicBrainzRecordingId => GetMemory(nameof(MusicBrainzRecordingId));
    public string DiscogsReleaseId => GetMemory(nameof(DiscogsReleaseId));
    public string DiscogsArtistId => GetMemory(nameof(DiscogsArtistId));
    public string CdSubtitle => GetMemory(nameof(CdSubtitle));
    public string AcoustIdFingerprint => GetMemory(nameof(AcoustIdFingerprint));
    public string AcoustId => GetMemory(nameof(AcoustId));
    public string AccurateRipId => GetMemory(nameof(AccurateRipId));
    public ImDate OriginalRecordingDate => GetDate(WaveConstants.WAV_H2_ORIGINAL_DATE_ID);
    public ImDate RecordingDate => GetDate(WaveConstants.WAV_RECORDINGDATE);
    public ImDate TaggingTime => GetDate(WaveConstants.WAV_H2_TAGGING_TIME);
    public ImDate ReleaseDate => GetDate(WaveConstants.WAV_H2_RELEASEYEAR);

    /// <summary>
    /// The pictures last given to SetPictures; INFO itself holds none.
    /// </summary>
    public List<ImPictureFrame> Pictures => _pictures;

    /// <summary>
    /// Read with the invariant culture; missing or unparsable text gives 0.
    /// </summary>
    public float Temperature
        => float.TryParse(GetString(WaveConstants.WAV_H2_TEMPERATURE), NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
            ? value
            : 0f;

    #endregion ITagPropertyGetter Implementations

    #region ITagPropertySetter Implementations

    public void SetArtist(string artist) => SetString(WaveConstants.WAV_ARTIST_ID, artist);
    public void SetTitle(string title) => SetString(WaveConstants.WAV_TITLE_ID, title);
    public void SetAlbum(string album) => SetString(WaveConstants.WAV_ALBUM_ID, album);
    public void SetComment(string comment) => SetString(WaveConstants.WAV_COMMENT_ID, comment);
    public void SetGenre(string genre) => SetString(WaveConstants.WAV_GENRE_ID, genre);
    public void SetIsrc(string isrc) => SetString(WaveConstants.WAV_ISRC, isrc);
    public void SetLyrics(string lyrics) => SetString(WaveConstants.WAV_LYRICS_ID, lyrics);
    public void SetSubtitle(string subtitle) => SetString(WaveConstants.WAV_SUBTITLE, subtitle);
    public void SetAlbumArtist(string albumArtist) => SetString(WaveConstants.WAV_H2_ALBUM_ARTIST, albumArtist);
    public void SetRemix(string remix) => SetString(WaveConstants.WAV_REMIX_ID, remix);
    public void SetArtistSortOrder(string artistSortOrder) => SetString(WaveConstants.WAV_H2_ARTIST_SORT_ORDER, artistSortOrder);
    public void SetAlbumSortOrder(string albumSortOrder) => SetString(WaveConstants.WAV_H2_ALBUM_SORT_ORDER, albumSortOrder);
    public void SetTitleSortOrder(string titleSortOrder) => SetString(WaveConstants.WAV_H2_TITLE_SORT_ORDER, titleSortOrder);
    public void SetBandOrchestra(string bandOrchestra) => SetString(WaveConstants.WAV_BANDORCHESTRA, bandOrchestra);
    public void SetBiography(string biography) => SetString(WaveConstants.WAV_H2_BIOGRAPHY, biography);
    public void SetBpm(string bpm) => SetString(WaveConstants.WAV_BPM, bpm);
    public void SetComposer(string composer) => SetString(WaveConstants.WAV_COMPOSER, composer);
    public void SetConductor(string conductor) => SetString(WaveConstants.WAV_CONDUCTOR, conductor);
    public void SetCopyright(string copyright) => SetString(WaveConstants.WAV_COPYRIGHT_ID, copyright);
    public void SetEncodedBy(string encodedBy) => SetString(WaveConstants.WAV_ENCODED_BY, encodedBy);
    public void SetLyricist(string lyricist) => SetString(WaveConstants.WAV_LYRICIST, lyricist);
    public void SetMood(string mood) => SetString(WaveConstants.WAV_MOOD, mood);
    public void SetOriginalFilename(string originalFilename) => SetString(WaveConstants.WAV_H2_ORIGINAL_FILENAME, originalFilename);
    public void SetPreference(string preference) => SetString(WaveConstants.WAV_H2_PREFERENCE, preference);
    public void SetPublisher(string publisher) => SetString(WaveConstants.WAV_PUBLISHER, publisher);
    public void SetSituation(string situation) => SetString(WaveConstants.WAV_H2_SITUATION, situation);
    public void SetStudio(string studio) => SetString(WaveConstants.WAV_STUDIO, studio);
    public void SetTempo(string tempo) => SetString(WaveConstants.WAV_H2_TEMPO, tempo);
    public void SetOriginalTitle(string originalTitle) => SetString(WaveConstants.WAV_H2_ORIGINAL_TITLE, originalTitle);
    public void SetOriginalArtist(string originalArtist) => SetString(WaveConstants.WAV_H2_ORIGINAL_ARTIST, originalArtist);
    public void SetArtistUrl(string artistUrl) => SetString(WaveConstants.WAV_H2_ARTIST_URL, artistUrl);
    public void SetAudioFileUrl(string audioFileUrl) => SetString(WaveConstants.WAV_H2_AUDIO_FILE_URL, audioFileUrl);
    public void SetOriginalLyricist(string originalLyricist) => SetString(WaveConstants.WAV_H2_ORIGINAL_LYRICIST, originalLyricist);
    public void SetLanguage(string language) => SetString(WaveConstants.WAV_H2_LANGUAGE, language);
    public void SetPartOfSeries(string partOfSeries) => SetString(WaveConstants.WAV_H2_PART_OF_SERIES, partOfSeries);
    public void SetSubtracks(string subtracks) => SetString(WaveConstants.WAV_H2_SUBTRACKS, subtracks);

    /// <summary>
    /// Writes to ITRK when the tag already uses that id and has no TRKN, else to TRKN, so the
    /// value lands where the getter looks. A track of 0 or less removes both ids.
    /// </summary>
    public void SetTrack(ImTrackNumber track)
    {
        if (track.Current <= 0)
        {
            SetString(WaveConstants.WAV_TRACKNUMBER_ID, null);
            SetString(WaveConstants.WAV_TRACKNUMBER_ID_ORG, null);
            return;
        }

        var id = string.IsNullOrEmpty(GetString(WaveConstants.WAV_TRACKNUMBER_ID))
                 && !string.IsNullOrEmpty(GetString(WaveConstants.WAV_TRACKNUMBER_ID_ORG))
            ? WaveConstants.WAV_TRACKNUMBER_ID_ORG
            : WaveConstants.WAV_TRACKNUMBER_ID;
        SetString(id, track.ContentAsString(_iimTagSettings));
    }

    /// <summary>
    /// A disc of 0 or less gives empty text, which removes DISC.
    /// </summary>
    public void SetCd(ImTrackNumber cd) => SetString(WaveConstants.WAV_DISCNUMBER, cd.ContentAsString(_iimTagSettings));

    /// <summary>
    /// Replaces the ratings and stores them in IRTD as "email=rating" pairs joined by ';'.
    /// </summary>
    public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
    {
        _ratingsList.Clear();
        foreach (var frame in ratings)
        {
            _ratingsList.Add(new Id3V2POPMFrame("POPM")
            {
                EMail = frame.EMail,
                Rating = frame.Rating
            });
        }

        SetString(WaveConstants.WAV_RATING, string.Join(";", _ratingsList.Select(r => $"{r.EMail}={r.Rating}")));
    }

    public void SetObscure(int obscure) => SetInt(WaveConstants.WAV_H2_OBSCURE, obscure);
    public void SetReleaseType(ReleaseTypes releaseType) => SetInt(WaveConstants.WAV_H2_RELEASETYPE, (int)releaseType);
    public void SetQuality(TrackQuality quality) => SetInt(WaveConstants.WAV_H2_QUALITY, (int)quality);
    public void SetAlbumSubtitle(string albumSubtitle) => SetString(WaveConstants.WAV_H2_ALBUM_SUBTITLE, albumSubtitle);
    public void SetMedia(string media) => SetString(WaveConstants.WAV_SOURCEMEDIA, media);
    public void SetSoftwareSettings(string softwareSettings) => SetString(WaveConstants.WAV_ENCODING, softwareSettings);
    public void SetAlbumArtistSortOrder(string albumArtistSortOrder) => SetString(WaveConstants.WAV_H2_ALBUM_ARTIST_SO, albumArtistSortOrder);
    public void SetCustomTagField1(string customTagField1) => SetCustom(_customFieldMapper?.CustomFieldMap1, WaveConstants.WAV_H2_CUST1, customTagField1);
    public void SetCustomTagField2(string customTagField2) => SetCustom(_customFieldMapper?.CustomFieldMap2, WaveConstants.WAV_H2_CUST2, customTagField2);
    public void SetCustomTagField3(string customTagField3) => SetCustom(_customFieldMapper?.CustomFieldMap3, WaveConstants.WAV_H2_CUST3, customTagField3);
    public void SetCustomTagField4(string customTagField4) => SetCustom(_customFieldMapper?.CustomFieldMap4, WaveConstants.WAV_H2_CUST4, customTagField4);
    public void SetCustomTagField5(string customTagField5) => SetCustom(_customFieldMapper?.CustomFieldMap5, WaveConstants.WAV_H2_CUST5, customTagField5);
    public void SetCustomTagField6(string customTagField6) => SetCustom(_customFieldMapper?.CustomFieldMap6, WaveConstants.WAV_H2_CUST6, customTagField6);
    public void SetCustomTagField7(string customTagField7) => SetCustom(_customFieldMapper?.CustomFieldMap7, WaveConstants.WAV_H2_CUST7, customTagField7);
    public void SetCustomTagField8(string customTagField8) => SetCustom(_customFieldMapper?.CustomFieldMap8, WaveConstants.WAV_H2_CUST8, customTagField8);
    public void SetCustomTagField9(string customTagField9) => SetCustom(_customFieldMapper?.CustomFieldMap9, WaveConstants.WAV_H2_CUST9, customTagField9);
    public void SetCustomTagField10(string customTagField10) => SetCustom(_customFieldMapper?.CustomFieldMap10, WaveConstants.WAV_H2_CUST10, customTagField10);
    public void SetInitialKey(string initialKey) => SetString(WaveConstants.WAV_INITIALKEY, initialKey);
    public void SetAlbumversion(string albumversion) => SetString(WaveConstants.WAV_ALBUM_VERSION, albumversion);
    public void SetContentGroupDescription(string contentGroupDescription) => SetString(WaveConstants.WAV_H2_CONTENT_GROUP_DESCRIPTION, contentGroupDescription);
    public void SetCommercialUrl(string commercialUrl) => SetString(WaveConstants.WAV_H2_COMMERCIAL_URL, commercialUrl);
    public void SetRadioStationUrl(string radioStationUrl) => SetString(WaveConstants.WAV_H2_RADIO_STATION_URL, radioStationUrl);
    public void SetPublisherUrl(string publisherUrl) => SetString(WaveConstants.WAV_H2_PUBLISHER_URL, publisherUrl);
    public void SetInvolvedPeoples(string involvedPeoples) => SetString(WaveConstants.WAV_H2_TIPL, involvedPeoples);
    public void SetMusicianCreditsList(string musicianCreditsList) => SetString(WaveConstants.WAV_H2_TMCL, musicianCreditsList);
    public void SetOwner(string owner) => SetString(WaveConstants.WAV_H2_OWNER, owner);
    public void SetProducedNotice(string producedNotice) => SetString(WaveConstants.WAV_H2_PRODUCED_NOTICE, producedNotice);
    public void SetCatalogNumber(string catalogNumber) => SetString(WaveConstants.WAV_LABELNO, catalogNumber);
    public void SetMultipleArtists(string multipleArtists) => SetString(WaveConstants.WAV_H2_MULTIPLE_ARTISTS, multipleArtists);
    public void SetOriginalRecordingDate(ImDate originalRecordingDate) => SetDate(WaveConstants.WAV_H2_ORIGINAL_DATE_ID, originalRecordingDate);
    public void SetRecordingDate(ImDate recordingDate) => SetDate(WaveConstants.WAV_RECORDINGDATE, recordingDate);
    public void SetTaggingTime(ImDate taggingTime) => SetDate(WaveConstants.WAV_H2_TAGGING_TIME, taggingTime);
    public void SetReleaseDate(ImDate releaseDate) => SetDate(WaveConstants.WAV_H2_RELEASEYEAR, releaseDate);
    public void SetPuid(string puid) => SetString(WaveConstants.WAV_PUID, puid);
    public void SetMusicBrainzArtistId(string musicBrainzArtistId) => SetMemory(nameof(MusicBrainzArtistId), musicBrainzArtistId);
    public void SetMusicBrainzAlbumId(string musicBrainzAlbumId) => SetMemory(nameof(MusicBrainzAlbumId), musicBrainzAlbumId);
    public void SetMusicBrainzRecordingId(string musicBrainzRecordingId) => SetMemory(nameof(MusicBrainzRecordingId), musicBrainzRecordingId);
    public void SetDiscogsReleaseId(string id) => SetMemory(nameof(DiscogsReleaseId), id);
    public void SetDiscogsArtistId(string id) => SetMemory(nameof(DiscogsArtistId), id);
    public void SetCdSubtitle(string id) => SetMemory(nameof(CdSubtitle), id);
    public void SetAcoustIdFingerprint(string acoustIdFingerprint) => SetMemory(nameof(AcoustIdFingerprint), acoustIdFingerprint);
    public void SetAcoustId(string acoustId) => SetMemory(nameof(AcoustId), acoustId);
    public void SetAccurateRipId(string accurateRipId) => SetMemory(nameof(AccurateRipId), accurateRipId);

    /// <summary>
    /// Kept for the Pictures getter only; they are not written into the INFO list.
    /// </summary>
    public void SetPictures(List<ImPictureFrame> pictures) => _pictures = new List<ImPictureFrame>(pictures);

    /// <summary>
    /// Two decimals with the invariant culture, so 21.5 is stored as "21.50"; 0 or less removes
    /// HTMP.
    /// </summary>
    public void SetTemperature(float temperature)
        => SetString(WaveConstants.WAV_H2_TEMPERATURE, temperature > 0 ? temperature.ToString("F2", CultureInfo.InvariantCulture) : null);

    #endregion ITagPropertySetter Implementations

    #region ITagDictionary

    /// <summary>
    /// The INFO fields by id, in file order.
    /// </summary>
    public List<PlainTagFrame> Frames => _fields.Select(f => new PlainTagFrame(f.Id, f.Content, false)).ToList();

    #endregion ITagDictionary
}
