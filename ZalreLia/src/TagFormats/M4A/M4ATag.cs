/*
 * The tag of an MP4 file: the items of the ilst atom inside moov/udta/meta. Each item is an atom
 * named for its field (M4ATagConstants) holding one or more data atoms; free-form items ("----")
 * carry a mean and a name atom in front of their data. The tag is read from a stream positioned
 * just after the meta atom's 8-byte header, and SaveToStream writes a complete replacement meta
 * atom (header, version and flags, hdlr, ilst) whose length is MetaDataSize, so the file writer can
 * put it in place of the old one and fix the sizes and offsets around it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.M4A;
using ZalreLia.Helpers;
using ZalreLia.Interfaces;
using ZalreLia.TagFormats.ID3v1;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats.M4A;

public class M4ATag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
{
    /// <summary>
    /// Data atom type codes: UTF-8 text, big-endian signed integer, and 0 for the binary
    /// trkn/disk/gnre layouts. Pictures use M4APictureFormats.
    /// </summary>
    private const uint DATA_TYPE_BINARY = 0;
    private const uint DATA_TYPE_UTF8 = 1;
    private const uint DATA_TYPE_INTEGER = 21;
    private const string FREEFORM_MEAN = "com.apple.iTunes";
    /// <summary>
    /// M4ATagConstants has no name for these two fields, so they are kept as free-form items.
    /// </summary>
    private const string FREEFORM_ACCURATERIP_ID = "AccurateRipDiscID";
    private const string FREEFORM_TAGGING_TIME = "TaggingTime";

    private readonly IIMTagSettings _settings;
    private readonly ICustomFieldMapper _customFieldMapper;
    private readonly List<M4AItem> _items = new();
    private long _offsetInStream;

    /// <summary>
    /// One ilst item. Mean and FreeName are set only for free-form ("----") items; Values holds
    /// the type code and payload of each data atom, e.g. one per picture in covr.
    /// </summary>
    private sealed class M4AItem
    {
        public string Name;
        public string Mean;
        public string FreeName;
        public List<(uint Type, byte[] Value)> Values = new();
    }

    /// <summary>
    /// The settings are used for ratings, track numbers and release-type names; the mapper gives
    /// user-defined names for the custom fields.
    /// </summary>
    public M4ATag(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
    {
        _settings = iimTagSettings;
        _customFieldMapper = customFieldMapper;
    }

    public long OffsetInStream => _offsetInStream;
    public bool Exists => _items.Count > 0;
    public string Name => "M4A";
    public string Version => string.Empty;
    public long Size => MetaDataSize;

    /// <summary>
    /// The number of bytes SaveToStream writes: the whole meta atom.
    /// </summary>
    public uint MetaDataSize => (uint)Render().Length;

    public void Clear()
    {
        _items.Clear();
    }

    /// <summary>
    /// The stream is moved to offset, which must be just past the meta atom's 8-byte header. When
    /// the 8 bytes before it do not name a meta atom, as where a new meta atom is to be created,
    /// the tag stays empty. Items that hold no data atom are dropped.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0)
    {
        Clear();
        stream.Seek(offset, seekOrigin);
        _offsetInStream = stream.Position;
        var metaStart = stream.Position - 8;
        if (metaStart + 8 > stream.Length)
        {
            // A meta atom still to be created at the very end of the file.
            return;
        }

        stream.Position = metaStart;
        var metaEnd = metaStart + M4AHelpers.ReadBigEndian(stream, 4);
        if (M4AHelpers.GetString(stream, 4) != M4ATagConstants.ITUNES_META)
        {
            return;
        }

        // The meta atom's version and flags come before its children.
        stream.Position = metaStart + 12;
        while (stream.Position + 8 <= metaEnd)
        {
            var start = stream.Position;
            var size = M4AHelpers.ReadBigEndian(stream, 4);
            var name = M4AHelpers.GetString(stream, 4);
            if (size < 8)
            {
                break;
            }

            if (name == M4ATagConstants.ITUNES_ILST)
            {
                ReadItems(stream, start + size);
            }

            stream.Position = start + size;
        }
    }

    private void ReadItems(Stream stream, long end)
    {
        while (stream.Position + 8 <= end)
        {
            var start = stream.Position;
            var size = M4AHelpers.ReadBigEndian(stream, 4);
            if (size < 8)
            {
                break;
            }

            var item = new M4AItem { Name = M4AHelpers.GetString(stream, 4) };
            while (stream.Position + 8 <= start + size)
            {
                var childStart = stream.Position;
                var childSize = M4AHelpers.ReadBigEndian(stream, 4);
                var childName = M4AHelpers.GetString(stream, 4);
                if (childSize < 8)
                {
                    break;
                }

                if (childName == M4ATagConstants.ITUNES_DATA && childSize >= 16)
                {
                    // The type code is the low 24 bits after a version byte; a 4-byte locale
                    // follows.
                    var type = M4AHelpers.ReadBigEndian(stream, 4) & 0xFFFFFF;
                    M4AHelpers.ReadBigEndian(stream, 4);
                    var value = new byte[childSize - 16];
                    stream.ReadExactly(value);
                    item.Values.Add((type, value));
                }
                else if ((childName == "mean" || childName == "name") && childSize >= 12)
                {
                    // Version and flags, then the text up to the end of the atom.
                    M4AHelpers.ReadBigEndian(stream, 4);
                    var text = new byte[childSize - 12];
                    stream.ReadExactly(text);
                    if (childName == "mean")
                    {
                        item.Mean = Encoding.UTF8.GetString(text);
                    }
                    else
                    {
                        item.FreeName = Encoding.UTF8.GetString(text);
                    }
                }

                stream.Position = childStart + childSize;
            }

            if (item.Values.Count > 0)
            {
                _items.Add(item);
            }

            stream.Position = start + size;
        }
    }

    public void SaveToStream(Stream stream)
    {
        var data = Render();
        stream.Write(data, 0, data.Length);
    }

    /// <summary>
    /// Builds the meta atom: header, version and flags, a 34-byte hdlr of type "mdir", then ilst
    /// with every item in its stored order.
    /// </summary>
    private byte[] Render()
    {
        using var ilst = new MemoryStream();
        foreach (var item in _items)
        {
            using var content = new MemoryStream();
            if (item.Name == M4ATagConstants.ITUNES_FREEFORM)
            {
                var mean = Encoding.UTF8.GetBytes(item.Mean ?? FREEFORM_MEAN);
                WriteAtomHeader(content, 12 + mean.Length, "mean");
                M4AHelpers.WriteBigEndian(content, 0);
                content.Write(mean);
                var freeName = Encoding.UTF8.GetBytes(item.FreeName ?? string.Empty);
                WriteAtomHeader(content, 12 + freeName.Length, "name");
                M4AHelpers.WriteBigEndian(content, 0);
                content.Write(freeName);
            }

            foreach (var (type, value) in item.Values)
            {
                WriteAtomHeader(content, 16 + value.Length, M4ATagConstants.ITUNES_DATA);
                M4AHelpers.WriteBigEndian(content, (int)type);
                M4AHelpers.WriteBigEndian(content, 0);
                content.Write(value);
            }

            WriteAtomHeader(ilst, 8 + (int)content.Length, item.Name);
            content.WriteTo(ilst);
        }

        using var meta = new MemoryStream();
        WriteAtomHeader(meta, 12 + M4ATagConstants.ITUNES_HDLR_SIZE + 8 + (int)ilst.Length, M4ATagConstants.ITUNES_META);
        M4AHelpers.WriteBigEndian(meta, 0);
        WriteAtomHeader(meta, M4ATagConstants.ITUNES_HDLR_SIZE, M4ATagConstants.ITUNES_HDLR);
        M4AHelpers.WriteBigEndian(meta, 0);
        M4AHelpers.WriteBigEndian(meta, 0);
        meta.Write(Encoding.Latin1.GetBytes("mdirappl"));
        // 8 reserved bytes and an empty, null-terminated name padded to two bytes.
        meta.Write(new byte[10]);
        WriteAtomHeader(meta, 8 + (int)ilst.Length, M4ATagConstants.ITUNES_ILST);
        ilst.WriteTo(meta);
        return meta.ToArray();
    }

    private static void WriteAtomHeader(Stream stream, int size, string name)
    {
        M4AHelpers.WriteBigEndian(stream, size);
        stream.Write(Encoding.Latin1.GetBytes(name));
    }

    #region Item access
    private M4AItem FindItem(string name) => _items.FirstOrDefault(i => i.Name == name);

    /// <summary>
    /// Free-form names are matched by exact text, case and spacing.
    /// </summary>
    private M4AItem FindFreeform(string freeName) =>
        _items.FirstOrDefault(i => i.Name == M4ATagConstants.ITUNES_FREEFORM && i.FreeName == freeName);

    /// <summary>
    /// The first data atom as text: integers as decimal digits, a gnre code as its genre name,
    /// anything else as UTF-8. A missing item gives an empty string.
    /// </summary>
    private static string ItemText(M4AItem item)
    {
        if (item == null)
        {
            return string.Empty;
        }

        var (type, value) = item.Values[0];
        if (type == DATA_TYPE_INTEGER)
        {
            long number = 0;
            foreach (var b in value)
            {
                number = (number << 8) | b;
            }

            return number.ToString(CultureInfo.InvariantCulture);
        }

        if (item.Name == M4ATagConstants.ITUNES_ID31_GENRE && value.Length == 2)
        {
            return new Id3V1GenreObject().ITunesGenre(value[1]);
        }

        return Encoding.UTF8.GetString(value);
    }

    /// <summary>
    /// The first name in the list whose item has text wins.
    /// </summary>
    private string GetText(params string[] names)
    {
        foreach (var name in names)
        {
            var text = ItemText(FindItem(name));
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }
        }

        return string.Empty;
    }

    private string GetFreeform(string freeName) => ItemText(FindFreeform(freeName));

    /// <summary>
    /// A missing or empty value gives -1; text that is not a number gives 0.
    /// </summary>
    private int GetInt(string name)
    {
        var text = GetText(name);
        if (string.IsNullOrEmpty(text))
        {
            return -1;
        }

        int.TryParse(text, out var result);
        return result;
    }

    private ImDate GetDate(string text)
    {
        var result = new ImDate();
        if (!string.IsNullOrEmpty(text))
        {
            result.Populate(text);
        }

        return result;
    }

    /// <summary>
    /// Reads the current number (bytes 2-3) or the total (bytes 4-5) of a trkn or disk item. 0
    /// means "not set" in this layout, so 0 and a missing item both give -1.
    /// </summary>
    private int GetNumberPart(string name, int index)
    {
        var item = FindItem(name);
        if (item == null || item.Values[0].Value.Length < index + 2)
        {
            return -1;
        }

        var value = item.Values[0].Value;
        var number = (value[index] << 8) | value[index + 1];
        return number > 0 ? number : -1;
    }

    /// <summary>
    /// Replaces every item of that name with one data atom, or removes them all when value is
    /// null or empty.
    /// </summary>
    private void SetItem(string name, uint type, byte[] value)
    {
        _items.RemoveAll(i => i.Name == name);
        if (value is { Length: > 0 })
        {
            var item = new M4AItem { Name = name };
            item.Values.Add((type, value));
            _items.Add(item);
        }
    }

    /// <summary>
    /// Sets the first name and removes the others, so an older spelling cannot show through
    /// once the field is changed or cleared.
    /// </summary>
    private void SetText(string value, params string[] names)
    {
        foreach (var name in names.Skip(1))
        {
            _items.RemoveAll(i => i.Name == name);
        }

        SetItem(names[0], DATA_TYPE_UTF8, string.IsNullOrEmpty(value) ? null : Encoding.UTF8.GetBytes(value));
    }

    private void SetFreeform(string freeName, string value)
    {
        _items.RemoveAll(i => i.Name == M4ATagConstants.ITUNES_FREEFORM && i.FreeName == freeName);
        if (!string.IsNullOrEmpty(value))
        {
            var item = new M4AItem { Name = M4ATagConstants.ITUNES_FREEFORM, Mean = FREEFORM_MEAN, FreeName = freeName };
            item.Values.Add((DATA_TYPE_UTF8, Encoding.UTF8.GetBytes(value)));
            _items.Add(item);
        }
    }

    /// <summary>
    /// Values of 0 or less are "not set" and remove the item.
    /// </summary>
    private void SetInt(string name, int value)
    {
        SetText(value > 0 ? value.ToString(CultureInfo.InvariantCulture) : null, name);
    }

    private void SetDate(string name, ImDate date)
    {
        SetText(ValviDexHelpers.GetDateTimeStringForSave(date), name);
    }

    /// <summary>
    /// trkn is 8 bytes and disk 6: two zero bytes, the 16-bit number, the 16-bit total, and for
    /// trkn two more zero bytes. Negative parts are written as 0; with neither part above 0 the
    /// item is removed.
    /// </summary>
    private void SetNumberPair(string name, ImTrackNumber number, int length)
    {
        if (number.Current <= 0 && number.Total <= 0)
        {
            SetItem(name, DATA_TYPE_BINARY, null);
            return;
        }

        var current = Math.Max(0, number.Current);
        var total = Math.Max(0, number.Total);
        var value = new byte[length];
        value[2] = (byte)(current >> 8);
        value[3] = (byte)current;
        value[4] = (byte)(total >> 8);
        value[5] = (byte)total;
        SetItem(name, DATA_TYPE_BINARY, value);
    }

    /// <summary>
    /// A custom field is read from the free-form item the mapper names, then from its own atom.
    /// </summary>
    private string GetCustom(string mappedName, string name)
    {
        if (!string.IsNullOrEmpty(mappedName))
        {
            var text = GetFreeform(mappedName);
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }
        }

        return GetText(name);
    }

    /// <summary>
    /// A custom field goes to the free-form item the mapper names, or to its own atom when the
    /// mapper gives no name.
    /// </summary>
    private void SetCustom(string mappedName, string name, string value)
    {
        if (string.IsNullOrEmpty(mappedName))
        {
            SetText(value, name);
        }
        else
        {
            SetFreeform(mappedName, value);
        }
    }

    /// <summary>
    /// h2ra holds "email=rating" pairs separated by ";"; rati holds one 0..255 rating, read as
    /// a frame with an empty e-mail only when h2ra holds none, since SetRating writes both. A pair
    /// without "=" is a bare rating; text that does not parse becomes 0.
    /// </summary>
    private List<Id3V2POPMFrame> GetRatings()
    {
        var result = ValviDexHelpers.ParseRatingPairs(GetText(M4ATagConstants.ITUNES_HMM_RATING));

        if (result.Count == 0 && int.TryParse(GetText(M4ATagConstants.ITUNES_RATING), out var single))
        {
            result.Add(new Id3V2POPMFrame("POPM")
            {
                EMail = string.Empty,
                Rating = (byte)single
            });
        }

        return result;
    }
    #endregion

    #region ITagPropertyGetter
    public string Artist => GetText(M4ATagConstants.ITUNES_ARTIST);
    public string Title => GetText(M4ATagConstants.ITUNES_TITLE);
    public string Album => GetText(M4ATagConstants.ITUNES_ALBUM);
    public string Comment => GetText(M4ATagConstants.ITUNES_COMMENT);
    /// <summary>
    /// The text genre wins; otherwise the numeric gnre code (ID3v1 code plus one) is named.
    /// </summary>
    public string Genre => GetText(M4ATagConstants.ITUNES_GENRE, M4ATagConstants.ITUNES_ID31_GENRE);
    public string ISRC => GetText(M4ATagConstants.ITUNES_ISRC);
    public string Lyrics => GetText(M4ATagConstants.ITUNES_LYRICS);
    public string Subtitle => GetText(M4ATagConstants.ITUNES_SUBTITLE);
    public string AlbumArtist => GetText(M4ATagConstants.ITUNES_ALBUM_ARTIST, M4ATagConstants.ITUNES_ALBUM_ARTIST_H2);
    public string Remix => GetText(M4ATagConstants.ITUNES_REMIX);
    public string ArtistSortOrder => GetText(M4ATagConstants.ITUNES_ARTIST_SORT_ORDER, M4ATagConstants.ITUNES_ARTIST_SORT_ORDER_OLD);
    public string AlbumSortOrder => GetText(M4ATagConstants.ITUNES_ALBUM_SORT_ORDER, M4ATagConstants.ITUNES_ALBUM_SORT_ORDER_OLD);
    public string TitleSortOrder => GetText(M4ATagConstants.ITUNES_TITLE_SORT_ORDER, M4ATagConstants.ITUNES_TITLE_SORT_ORDER_OLD);
    public string BandOrchestra => GetText(M4ATagConstants.ITUNES_BAND_ORCHESTRA);
    public string Biography => GetText(M4ATagConstants.ITUNES_BIOGRAPHY);
    public string Bpm => GetText(M4ATagConstants.ITUNES_BPM);
    public string Composer => GetText(M4ATagConstants.ITUNES_COMPOSER);
    public string Conductor => GetText(M4ATagConstants.ITUNES_CONDUCTOR);
    public string Copyright => GetText(M4ATagConstants.ITUNES_COPYRIGHT);
    public string EncodedBy => GetText(M4ATagConstants.ITUNES_ENCODED_BY);
    public string Lyricist => GetText(M4ATagConstants.ITUNES_LYRICIST);
    public string Mood => GetText(M4ATagConstants.ITUNES_MOOD);
    public string OriginalFilename => GetText(M4ATagConstants.ITUNES_ORIGINAL_FILENAME);
    public string Preference => GetText(M4ATagConstants.ITUNES_PREFERENCE);
    public string Publisher
    {
        get
        {
            var publisher = GetText(M4ATagConstants.ITUNES_PUBLISHER);
            return string.IsNullOrEmpty(publisher) ? GetFreeform(M4ATagConstants.ITUNES_CUSTOM_PUBLISHER) : publisher;
        }
    }
    public string Situation => GetText(M4ATagConstants.ITUNES_SITUATION);
    public string Studio => GetText(M4ATagConstants.ITUNES_STUDIO);
    public string Tempo => GetText(M4ATagConstants.ITUNES_TEMPO);
    public string OriginalTitle => GetText(M4ATagConstants.ITUNES_ORIGINAL_TITLE);
    public string OriginalArtist => GetText(M4ATagConstants.ITUNES_ORIGINAL_ARTIST);
    public string ArtistUrl => GetText(M4ATagConstants.ITUNES_OFFICIAL_ARTIST_WEBPAGE);
    public string AudioFileUrl => GetText(M4ATagConstants.ITUNES_AUDIO_FILE_INFORMARION_WEBPAGE);
    public string OriginalLyricist => GetText(M4ATagConstants.ITUNES_ORIGINAL_LYRICIST);
    public string Language => GetText(M4ATagConstants.ITUNES_LANGUAGE);
    public string PartOfSeries => GetText(M4ATagConstants.ITUNES_PART_OF_SERIES);
    public string Subtracks => GetText(M4ATagConstants.ITUNES_SUBTRACKS);
    public int CurrentTrack => GetNumberPart(M4ATagConstants.ITUNES_TRACK, 2);
    public int TotalTracks => GetNumberPart(M4ATagConstants.ITUNES_TRACK, 4);
    public int CurrentCd => GetNumberPart(M4ATagConstants.ITUNES_CD, 2);
    public int TotalCds => GetNumberPart(M4ATagConstants.ITUNES_CD, 4);
    public int Rating => ValviDexHelpers.GetRatingFromList(_settings, GetRatings());
    public IEnumerable<IId3V2POPMFrame> Ratings => GetRatings();
    public int Obscure => GetInt(M4ATagConstants.ITUNES_OBSCURE);
    public string AlbumSubtitle => GetText(M4ATagConstants.ITUNES_ALBUM_SUBTITLE);
    public string Media => GetText(M4ATagConstants.ITUNES_MEDIA);
    public string SoftwareSettings => GetText(M4ATagConstants.ITUNES_SOFTWARE_SETTINGS);
    public string AlbumArtistSortOrder => GetText(M4ATagConstants.ITUNES_ALBUM_ARTIST_SORT_ORDER);
    public string CustomTagField1 => GetCustom(_customFieldMapper?.CustomFieldMap1, M4ATagConstants.ITUNES_CUST1);
    public string CustomTagField2 => GetCustom(_customFieldMapper?.CustomFieldMap2, M4ATagConstants.ITUNES_CUST2);
    public string CustomTagField3 => GetCustom(_customFieldMapper?.CustomFieldMap3, M4ATagConstants.ITUNES_CUST3);
    public string CustomTagField4 => GetCustom(_customFieldMapper?.CustomFieldMap4, M4ATagConstants.ITUNES_CUST4);
    public string CustomTagField5 => GetCustom(_customFieldMapper?.CustomFieldMap5, M4ATagConstants.ITUNES_CUST5);
    public string CustomTagField6 => GetCustom(_customFieldMapper?.CustomFieldMap6, M4ATagConstants.ITUNES_CUST6);
    public string CustomTagField7 => GetCustom(_customFieldMapper?.CustomFieldMap7, M4ATagConstants.ITUNES_CUST7);
    public string CustomTagField8 => GetCustom(_customFieldMapper?.CustomFieldMap8, M4ATagConstants.ITUNES_CUST8);
    public string CustomTagField9 => GetCustom(_customFieldMapper?.CustomFieldMap9, M4ATagConstants.ITUNES_CUST9);
    public string CustomTagField10 => GetCustom(_customFieldMapper?.CustomFieldMap10, M4ATagConstants.ITUNES_CUST10);
    public string InitialKey
    {
        get
        {
            var key = GetText(M4ATagConstants.ITUNES_INITIALKEY);
            return string.IsNullOrEmpty(key) ? GetFreeform(M4ATagConstants.MIXED_IN_KEY_KEY) : key;
        }
    }
    public string Albumversion => GetText(M4ATagConstants.ITUNES_ALBUM_VERSION);
    public string ContentGroupDescription => GetText(M4ATagConstants.ITUNES_GROUPING);
    public string CommercialUrl => GetText(M4ATagConstants.ITUNES_COMMERCIAL_URL);
    public string RadioStationUrl => GetText(M4ATagConstants.ITUNES_RADIO_STATION_WEBPAGE);
    public string PublisherUrl => GetText(M4ATagConstants.ITUNES_PUBLISHER_URL);
    public string InvolvedPeoples => GetText(M4ATagConstants.ITUNES_TIPL);
    public string MusicianCreditsList => GetText(M4ATagConstants.ITUNES_TMCL);
    public string Owner => GetText(M4ATagConstants.ITUNES_OWNER);
    public string ProducedNotice => GetText(M4ATagConstants.ITUNES_PRODUCED_NOTICE);
    public string CatalogNumber => GetText(M4ATagConstants.ITUNES_CATALOG_NUMBER);
    public string MultipleArtists => GetText(M4ATagConstants.ITUNES_MULTIPLE_ARTISTS);
    public string Puid => GetText(M4ATagConstants.ITUNES_PUID);
    public string MusicBrainzArtistId => GetFreeform(M4ATagConstants.ITUNES_MUSICBRAINZ_ARTIST);
    public string MusicBrainzAlbumId => GetFreeform(M4ATagConstants.ITUNES_MUSICBRAINZ_ALBUM);
    public string MusicBrainzRecordingId => GetFreeform(M4ATagConstants.ITUNES_MUSICBRAINZ_RECORDING);
    public string DiscogsReleaseId => GetFreeform(M4ATagConstants.ITUNES_DISCOGS_RELEASE_ID);
    public string DiscogsArtistId => GetFreeform(M4ATagConstants.ITUNES_DISCOGS_ARTIST_ID);
    public string CdSubtitle => GetFreeform(M4ATagConstants.ITUNES_CD_SUBTITLE);
    public string AcoustIdFingerprint => GetFreeform(M4ATagConstants.ITUNES_ACOUSTICID_FINGERPRINT);
    public string AcoustId => GetFreeform(M4ATagConstants.ITUNES_ACOUSTICID_ID);
    public string AccurateRipId => GetFreeform(FREEFORM_ACCURATERIP_ID);

    /// <summary>
    /// rtyp holds the number. Without it, a free-form "releasetype" name is looked up in the
    /// settings' ReleaseTypeMapper, ignoring case. Otherwise NotSet.
    /// </summary>
    public ReleaseTypes ReleaseType
    {
        get
        {
            if (int.TryParse(GetText(M4ATagConstants.ITUNES_RELEASE_TYPE), out var number))
            {
                return (ReleaseTypes)(byte)number;
            }

            var name = GetFreeform(M4ATagConstants.ITUNES_CUSTOM_RELEASE_TYPE);
            if (!string.IsNullOrEmpty(name) && _settings?.ReleaseTypeMapper != null)
            {
                foreach (var type in _settings.ReleaseTypeMapper.Keys)
                {
                    if (_settings.ReleaseTypeMapper[type].Equals(name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return type;
                    }
                }
            }

            return ReleaseTypes.NotSet;
        }
    }

    public TrackQuality Quality => ValviDexHelpers.GetTrackQuality(GetText(M4ATagConstants.ITUNES_QUALITY));

    /// <summary>
    /// Every covr data atom, in order. M4A stores no picture type, so each is a front cover; type
    /// code 14 is PNG, anything else is taken as JPEG.
    /// </summary>
    public List<ImPictureFrame> Pictures
    {
        get
        {
            var result = new List<ImPictureFrame>();
            var item = FindItem(M4ATagConstants.ITUNES_PICTURE);
            if (item != null)
            {
                foreach (var (type, value) in item.Values)
                {
                    result.Add(new ImPictureFrame
                    {
                        Data = value,
                        Description = string.Empty,
                        MIMEType = type == (uint)M4APictureFormats.PNG ? "image/png" : "image/jpeg",
                        PictureType = ImPictureTypes.FrontCover
                    });
                }
            }

            return result;
        }
    }

    public ImDate OriginalRecordingDate => GetDate(GetText(M4ATagConstants.ITUNES_ORIGINAL_RECORDING_YEAR));
    public ImDate RecordingDate => GetDate(GetText(M4ATagConstants.ITUNES_RECORDING_YEAR));
    public ImDate TaggingTime => GetDate(GetFreeform(FREEFORM_TAGGING_TIME));
    public ImDate ReleaseDate => GetDate(GetText(M4ATagConstants.ITUNES_RELEASE_YEAR));

    /// <summary>
    /// htmp holds the value as invariant text; a missing or unreadable value gives 0.
    /// </summary>
    public float Temperature =>
        float.TryParse(GetText(M4ATagConstants.ITUNES_TEMPERATURE), NumberStyles.Float, CultureInfo.InvariantCulture, out var temperature)
            ? temperature
            : 0f;
    #endregion

    #region ITagPropertySetter
    public void SetArtist(string artist) => SetText(artist, M4ATagConstants.ITUNES_ARTIST);
    public void SetTitle(string title) => SetText(title, M4ATagConstants.ITUNES_TITLE);
    public void SetAlbum(string album) => SetText(album, M4ATagConstants.ITUNES_ALBUM);
    public void SetComment(string comment) => SetText(comment, M4ATagConstants.ITUNES_COMMENT);
    public void SetGenre(string genre) => SetText(genre, M4ATagConstants.ITUNES_GENRE, M4ATagConstants.ITUNES_ID31_GENRE);
    public void SetIsrc(string isrc) => SetText(isrc, M4ATagConstants.ITUNES_ISRC);
    public void SetLyrics(string lyrics) => SetText(lyrics, M4ATagConstants.ITUNES_LYRICS);
    public void SetSubtitle(string subtitle) => SetText(subtitle, M4ATagConstants.ITUNES_SUBTITLE);
    public void SetAlbumArtist(string albumArtist) => SetText(albumArtist, M4ATagConstants.ITUNES_ALBUM_ARTIST, M4ATagConstants.ITUNES_ALBUM_ARTIST_H2);
    public void SetRemix(string remix) => SetText(remix, M4ATagConstants.ITUNES_REMIX);
    public void SetArtistSortOrder(string artistSortOrder) => SetText(artistSortOrder, M4ATagConstants.ITUNES_ARTIST_SORT_ORDER, M4ATagConstants.ITUNES_ARTIST_SORT_ORDER_OLD);
    public void SetAlbumSortOrder(string albumSortOrder) => SetText(albumSortOrder, M4ATagConstants.ITUNES_ALBUM_SORT_ORDER, M4ATagConstants.ITUNES_ALBUM_SORT_ORDER_OLD);
    public void SetTitleSortOrder(string titleSortOrder) => SetText(titleSortOrder, M4ATagConstants.ITUNES_TITLE_SORT_ORDER, M4ATagConstants.ITUNES_TITLE_SORT_ORDER_OLD);
    public void SetBandOrchestra(string bandOrchestra) => SetText(bandOrchestra, M4ATagConstants.ITUNES_BAND_ORCHESTRA);
    public void SetBiography(string biography) => SetText(biography, M4ATagConstants.ITUNES_BIOGRAPHY);

    /// <summary>
    /// tmpo is a 16-bit integer, so "120.6" is stored as 121; text that is not a number, or a
    /// value of 0 or less, removes it.
    /// </summary>
    public void SetBpm(string bpm)
    {
        double.TryParse(bpm, NumberStyles.Float, CultureInfo.InvariantCulture, out var value);
        var rounded = (int)Math.Round(value);
        SetItem(M4ATagConstants.ITUNES_BPM, DATA_TYPE_INTEGER, rounded > 0 ? [(byte)(rounded >> 8), (byte)rounded] : null);
    }

    public void SetComposer(string composer) => SetText(composer, M4ATagConstants.ITUNES_COMPOSER);
    public void SetConductor(string conductor) => SetText(conductor, M4ATagConstants.ITUNES_CONDUCTOR);
    public void SetCopyright(string copyright) => SetText(copyright, M4ATagConstants.ITUNES_COPYRIGHT);
    public void SetEncodedBy(string encodedBy) => SetText(encodedBy, M4ATagConstants.ITUNES_ENCODED_BY);
    public void SetLyricist(string lyricist) => SetText(lyricist, M4ATagConstants.ITUNES_LYRICIST);
    public void SetMood(string mood) => SetText(mood, M4ATagConstants.ITUNES_MOOD);
    public void SetOriginalFilename(string originalFilename) => SetText(originalFilename, M4ATagConstants.ITUNES_ORIGINAL_FILENAME);
    public void SetPreference(string preference) => SetText(preference, M4ATagConstants.ITUNES_PREFERENCE);

    public void SetPublisher(string publisher)
    {
        SetText(publisher, M4ATagConstants.ITUNES_PUBLISHER);
        SetFreeform(M4ATagConstants.ITUNES_CUSTOM_PUBLISHER, null);
    }

    public void SetSituation(string situation) => SetText(situation, M4ATagConstants.ITUNES_SITUATION);
    public void SetStudio(string studio) => SetText(studio, M4ATagConstants.ITUNES_STUDIO);
    public void SetTempo(string tempo) => SetText(tempo, M4ATagConstants.ITUNES_TEMPO);
    public void SetOriginalTitle(string originalTitle) => SetText(originalTitle, M4ATagConstants.ITUNES_ORIGINAL_TITLE);
    public void SetOriginalArtist(string originalArtist) => SetText(originalArtist, M4ATagConstants.ITUNES_ORIGINAL_ARTIST);
    public void SetArtistUrl(string artistUrl) => SetText(artistUrl, M4ATagConstants.ITUNES_OFFICIAL_ARTIST_WEBPAGE);
    public void SetAudioFileUrl(string audioFileUrl) => SetText(audioFileUrl, M4ATagConstants.ITUNES_AUDIO_FILE_INFORMARION_WEBPAGE);
    public void SetOriginalLyricist(string originalLyricist) => SetText(originalLyricist, M4ATagConstants.ITUNES_ORIGINAL_LYRICIST);
    public void SetLanguage(string language) => SetText(language, M4ATagConstants.ITUNES_LANGUAGE);
    public void SetPartOfSeries(string partOfSeries) => SetText(partOfSeries, M4ATagConstants.ITUNES_PART_OF_SERIES);
    public void SetSubtracks(string subtracks) => SetText(subtracks, M4ATagConstants.ITUNES_SUBTRACKS);
    public void SetTrack(ImTrackNumber track) => SetNumberPair(M4ATagConstants.ITUNES_TRACK, track, 8);
    public void SetCd(ImTrackNumber cd) => SetNumberPair(M4ATagConstants.ITUNES_CD, cd, 6);

    /// <summary>
    /// Every frame goes into h2ra as "email=rating" pairs, and the first frame's rating into
    /// rati. An empty list removes both.
    /// </summary>
    public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
    {
        var list = ratings.ToList();
        SetText(string.Join(";", list.Select(r => $"{r.EMail}={r.Rating}")), M4ATagConstants.ITUNES_HMM_RATING);
        SetText(list.Count > 0 ? list[0].Rating.ToString(CultureInfo.InvariantCulture) : null, M4ATagConstants.ITUNES_RATING);
    }

    public void SetObscure(int obscure) => SetInt(M4ATagConstants.ITUNES_OBSCURE, obscure);

    public void SetReleaseType(ReleaseTypes releaseType)
    {
        SetInt(M4ATagConstants.ITUNES_RELEASE_TYPE, (int)releaseType);
        SetFreeform(M4ATagConstants.ITUNES_CUSTOM_RELEASE_TYPE, null);
    }

    public void SetQuality(TrackQuality quality) => SetInt(M4ATagConstants.ITUNES_QUALITY, (int)quality);
    public void SetAlbumSubtitle(string albumSubtitle) => SetText(albumSubtitle, M4ATagConstants.ITUNES_ALBUM_SUBTITLE);
    public void SetMedia(string media) => SetText(media, M4ATagConstants.ITUNES_MEDIA);
    public void SetSoftwareSettings(string softwareSettings) => SetText(softwareSettings, M4ATagConstants.ITUNES_SOFTWARE_SETTINGS);
    public void SetAlbumArtistSortOrder(string albumArtistSortOrder) => SetText(albumArtistSortOrder, M4ATagConstants.ITUNES_ALBUM_ARTIST_SORT_ORDER);
    public void SetCustomTagField1(string customTagField1) => SetCustom(_customFieldMapper?.CustomFieldMap1, M4ATagConstants.ITUNES_CUST1, customTagField1);
    public void SetCustomTagField2(string customTagField2) => SetCustom(_customFieldMapper?.CustomFieldMap2, M4ATagConstants.ITUNES_CUST2, customTagField2);
    public void SetCustomTagField3(string customTagField3) => SetCustom(_customFieldMapper?.CustomFieldMap3, M4ATagConstants.ITUNES_CUST3, customTagField3);
    public void SetCustomTagField4(string customTagField4) => SetCustom(_customFieldMapper?.CustomFieldMap4, M4ATagConstants.ITUNES_CUST4, customTagField4);
    public void SetCustomTagField5(string customTagField5) => SetCustom(_customFieldMapper?.CustomFieldMap5, M4ATagConstants.ITUNES_CUST5, customTagField5);
    public void SetCustomTagField6(string customTagField6) => SetCustom(_customFieldMapper?.CustomFieldMap6, M4ATagConstants.ITUNES_CUST6, customTagField6);
    public void SetCustomTagField7(string customTagField7) => SetCustom(_customFieldMapper?.CustomFieldMap7, M4ATagConstants.ITUNES_CUST7, customTagField7);
    public void SetCustomTagField8(string customTagField8) => SetCustom(_customFieldMapper?.CustomFieldMap8, M4ATagConstants.ITUNES_CUST8, customTagField8);
    public void SetCustomTagField9(string customTagField9) => SetCustom(_customFieldMapper?.CustomFieldMap9, M4ATagConstants.ITUNES_CUST9, customTagField9);
    public void SetCustomTagField10(string customTagField10) => SetCustom(_customFieldMapper?.CustomFieldMap10, M4ATagConstants.ITUNES_CUST10, customTagField10);

    public void SetInitialKey(string initialKey)
    {
        SetText(initialKey, M4ATagConstants.ITUNES_INITIALKEY);
        SetFreeform(M4ATagConstants.MIXED_IN_KEY_KEY, null);
    }

    public void SetAlbumversion(string albumversion) => SetText(albumversion, M4ATagConstants.ITUNES_ALBUM_VERSION);
    public void SetContentGroupDescription(string contentGroupDescription) => SetText(contentGroupDescription, M4ATagConstants.ITUNES_GROUPING);
    public void SetCommercialUrl(string commercialUrl) => SetText(commercialUrl, M4ATagConstants.ITUNES_COMMERCIAL_URL);
    public void SetRadioStationUrl(string radioStationUrl) => SetText(radioStationUrl, M4ATagConstants.ITUNES_RADIO_STATION_WEBPAGE);
    public void SetPublisherUrl(string publisherUrl) => SetText(publisherUrl, M4ATagConstants.ITUNES_PUBLISHER_URL);
    public void SetInvolvedPeoples(string involvedPeoples) => SetText(involvedPeoples, M4ATagConstants.ITUNES_TIPL);
    public void SetMusicianCreditsList(string musicianCreditsList) => SetText(musicianCreditsList, M4ATagConstants.ITUNES_TMCL);
    public void SetOwner(string owner) => SetText(owner, M4ATagConstants.ITUNES_OWNER);
    public void SetProducedNotice(string producedNotice) => SetText(producedNotice, M4ATagConstants.ITUNES_PRODUCED_NOTICE);
    public void SetCatalogNumber(string catalogNumber) => SetText(catalogNumber, M4ATagConstants.ITUNES_CATALOG_NUMBER);
    public void SetMultipleArtists(string multipleArtists) => SetText(multipleArtists, M4ATagConstants.ITUNES_MULTIPLE_ARTISTS);
    public void SetOriginalRecordingDate(ImDate originalRecordingDate) => SetDate(M4ATagConstants.ITUNES_ORIGINAL_RECORDING_YEAR, originalRecordingDate);
    public void SetRecordingDate(ImDate recordingDate) => SetDate(M4ATagConstants.ITUNES_RECORDING_YEAR, recordingDate);
    public void SetTaggingTime(ImDate taggingTime) => SetFreeform(FREEFORM_TAGGING_TIME, ValviDexHelpers.GetDateTimeStringForSave(taggingTime));
    public void SetReleaseDate(ImDate releaseDate) => SetDate(M4ATagConstants.ITUNES_RELEASE_YEAR, releaseDate);
    public void SetPuid(string puid) => SetText(puid, M4ATagConstants.ITUNES_PUID);
    public void SetMusicBrainzArtistId(string musicBrainzArtistId) => SetFreeform(M4ATagConstants.ITUNES_MUSICBRAINZ_ARTIST, musicBrainzArtistId);
    public void SetMusicBrainzAlbumId(string musicBrainzAlbumId) => SetFreeform(M4ATagConstants.ITUNES_MUSICBRAINZ_ALBUM, musicBrainzAlbumId);
    public void SetMusicBrainzRecordingId(string musicBrainzRecordingId) => SetFreeform(M4ATagConstants.ITUNES_MUSICBRAINZ_RECORDING, musicBrainzRecordingId);
    public void SetDiscogsReleaseId(string id) => SetFreeform(M4ATagConstants.ITUNES_DISCOGS_RELEASE_ID, id);
    public void SetDiscogsArtistId(string id) => SetFreeform(M4ATagConstants.ITUNES_DISCOGS_ARTIST_ID, id);
    public void SetCdSubtitle(string id) => SetFreeform(M4ATagConstants.ITUNES_CD_SUBTITLE, id);
    public void SetAcoustIdFingerprint(string acoustIdFingerprint) => SetFreeform(M4ATagConstants.ITUNES_ACOUSTICID_FINGERPRINT, acoustIdFingerprint);
    public void SetAcoustId(string acoustId) => SetFreeform(M4ATagConstants.ITUNES_ACOUSTICID_ID, acoustId);
    public void SetAccurateRipId(string accurateRipId) => SetFreeform(FREEFORM_ACCURATERIP_ID, accurateRipId);

    /// <summary>
    /// Replaces covr with one data atom per picture that holds data; PNG data is typed PNG,
    /// everything else JPEG. No picture with data removes covr.
    /// </summary>
    public void SetPictures(List<ImPictureFrame> pictures)
    {
        _items.RemoveAll(i => i.Name == M4ATagConstants.ITUNES_PICTURE);
        var item = new M4AItem { Name = M4ATagConstants.ITUNES_PICTURE };
        foreach (var picture in pictures ?? [])
        {
            if (picture?.Data is { Length: > 0 })
            {
                var format = ImageFormatHelpers.GetImageFormat(picture.Data) == ImageFormatHelpers.ImageFormat.Png
                    ? M4APictureFormats.PNG
                    : M4APictureFormats.JPEG;
                item.Values.Add(((uint)format, picture.Data));
            }
        }

        if (item.Values.Count > 0)
        {
            _items.Add(item);
        }
    }

    /// <summary>
    /// 0 is "not set" and removes htmp.
    /// </summary>
    public void SetTemperature(float temperature) =>
        SetText(temperature != 0f ? temperature.ToString("F2", CultureInfo.InvariantCulture) : null, M4ATagConstants.ITUNES_TEMPERATURE);
    #endregion

    #region ITagDictionary
    /// <summary>
    /// One plain frame per item except pictures, keyed by atom name or, for free-form items, by
    /// their name. Track and disc numbers read "n/total".
    /// </summary>
    public List<PlainTagFrame> Frames
    {
        get
        {
            var result = new List<PlainTagFrame>();
            foreach (var item in _items.Where(i => i.Name != M4ATagConstants.ITUNES_PICTURE))
            {
                var key = item.Name == M4ATagConstants.ITUNES_FREEFORM ? item.FreeName : item.Name;
                var value = item.Name == M4ATagConstants.ITUNES_TRACK || item.Name == M4ATagConstants.ITUNES_CD
                    ? $"{Math.Max(0, GetNumberPart(item.Name, 2))}/{Math.Max(0, GetNumberPart(item.Name, 4))}"
                    : ItemText(item);
                result.Add(new PlainTagFrame(key, value, false));
            }

            return result;
        }
    }
    #endregion
}
