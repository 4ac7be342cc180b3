/*
 * Keeps the tag of one WMA (ASF) file in memory as an ordered list of attribute names and text
 * values, together with its pictures and its rating, and serves every tag property and the audio
 * properties from there. LoadFromStream opens the file by name through TagLibSharp and reads the
 * content description object (Title, Author, Copyright, Description) and every extended content
 * descriptor. One table names the attribute of each text field; it serves the getters and
 * SaveTag, which writes every field of a getter (the ID3v2 cache) into the file. An empty value
 * removes the attribute, so saving an empty cache clears the tag. Attributes the table does not
 * name, such as WMFSDKVersion, are left as they are in the file.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.ID3v2;
using TagLib;

namespace ZalreLia.TagFormats.Wma;

/// <summary>
/// WMA tag and audio properties.
/// </summary>
public class WmaTagNet : IAudioFile, ITagPropertyGetter, ITagDictionary
{
    /// <summary>
    /// The e-mail of the one rating a WMA file holds, the name the rating lookup falls back to.
    /// </summary>
    private const string RATING_EMAIL = "Windows Media Player 9 Series";
    private const string RATING_KEY = "WM/SharedUserRating";
    private const string TRACK_KEY = "WM/TrackNumber";
    private const string TRACK_TOTAL_KEY = "TrackTotal";
    private const string CD_KEY = "WM/PartOfSet";

    /// <summary>
    /// The attribute of each text field and how to read that field from a getter. The first
    /// four live in the content description object, the rest are extended content descriptors.
    /// Fields without a WMA attribute of their own are stored under the property name.
    /// </summary>
    private static readonly (string Property, string Key, Func<ITagPropertyGetter, string> Read)[] TextFields =
    [
        (nameof(Title), "Title", g => g.Title),
        (nameof(Artist), "Author", g => g.Artist),
        (nameof(Copyright), "Copyright", g => g.Copyright),
        (nameof(Comment), "Description", g => g.Comment),
        (nameof(Album), "WM/AlbumTitle", g => g.Album),
        (nameof(AlbumArtist), "WM/AlbumArtist", g => g.AlbumArtist),
        (nameof(Genre), "WM/Genre", g => g.Genre),
        (nameof(ISRC), "WM/ISRC", g => g.ISRC),
        (nameof(Lyrics), "WM/Lyrics", g => g.Lyrics),
        (nameof(Subtitle), "WM/SubTitle", g => g.Subtitle),
        (nameof(Remix), "WM/ModifiedBy", g => g.Remix),
        (nameof(ArtistSortOrder), "WM/ArtistSortOrder", g => g.ArtistSortOrder),
        (nameof(AlbumSortOrder), "WM/AlbumSortOrder", g => g.AlbumSortOrder),
        (nameof(TitleSortOrder), "WM/TitleSortOrder", g => g.TitleSortOrder),
        (nameof(AlbumArtistSortOrder), "WM/AlbumArtistSortOrder", g => g.AlbumArtistSortOrder),
        (nameof(Bpm), "WM/BeatsPerMinute", g => g.Bpm),
        (nameof(Composer), "WM/Composer", g => g.Composer),
        (nameof(Conductor), "WM/Conductor", g => g.Conductor),
        (nameof(EncodedBy), "WM/EncodedBy", g => g.EncodedBy),
        (nameof(Lyricist), "WM/Writer", g => g.Lyricist),
        (nameof(Mood), "WM/Mood", g => g.Mood),
        (nameof(OriginalFilename), "WM/OriginalFilename", g => g.OriginalFilename),
        (nameof(Publisher), "WM/Publisher", g => g.Publisher),
        (nameof(OriginalTitle), "WM/OriginalAlbumTitle", g => g.OriginalTitle),
        (nameof(OriginalArtist), "WM/OriginalArtist", g => g.OriginalArtist),
        (nameof(OriginalLyricist), "WM/OriginalLyricist", g => g.OriginalLyricist),
        (nameof(ArtistUrl), "WM/AuthorURL", g => g.ArtistUrl),
        (nameof(AudioFileUrl), "WM/AudioFileURL", g => g.AudioFileUrl),
        (nameof(CommercialUrl), "WM/PromotionURL", g => g.CommercialUrl),
        (nameof(Language), "WM/Language", g => g.Language),
        (nameof(ContentGroupDescription), "WM/ContentGroupDescription", g => g.ContentGroupDescription),
        (nameof(InitialKey), "WM/InitialKey", g => g.InitialKey),
        (nameof(SoftwareSettings), "WM/EncodingSettings", g => g.SoftwareSettings),
        (nameof(AlbumSubtitle), "WM/SetSubTitle", g => g.AlbumSubtitle),
        (nameof(CatalogNumber), "WM/CatalogNo", g => g.CatalogNumber),
        (nameof(Puid), "MusicIP/PUID", g => g.Puid),
        (nameof(MusicBrainzArtistId), "MusicBrainz/Artist Id", g => g.MusicBrainzArtistId),
        (nameof(MusicBrainzAlbumId), "MusicBrainz/Album Id", g => g.MusicBrainzAlbumId),
        (nameof(MusicBrainzRecordingId), "MusicBrainz/Track Id", g => g.MusicBrainzRecordingId),
        (nameof(AcoustId), "Acoustid/Id", g => g.AcoustId),
        (nameof(AcoustIdFingerprint), "Acoustid/Fingerprint", g => g.AcoustIdFingerprint),
        (nameof(AccurateRipId), nameof(AccurateRipId), g => g.AccurateRipId),
        (nameof(Albumversion), nameof(Albumversion), g => g.Albumversion),
        (nameof(BandOrchestra), nameof(BandOrchestra), g => g.BandOrchestra),
        (nameof(Biography), nameof(Biography), g => g.Biography),
        (nameof(CdSubtitle), nameof(CdSubtitle), g => g.CdSubtitle),
        (nameof(DiscogsArtistId), nameof(DiscogsArtistId), g => g.DiscogsArtistId),
        (nameof(DiscogsReleaseId), nameof(DiscogsReleaseId), g => g.DiscogsReleaseId),
        (nameof(InvolvedPeoples), nameof(InvolvedPeoples), g => g.InvolvedPeoples),
        (nameof(Media), nameof(Media), g => g.Media),
        (nameof(MultipleArtists), nameof(MultipleArtists), g => g.MultipleArtists),
        (nameof(MusicianCreditsList), nameof(MusicianCreditsList), g => g.MusicianCreditsList),
        (nameof(Owner), nameof(Owner), g => g.Owner),
        (nameof(PartOfSeries), nameof(PartOfSeries), g => g.PartOfSeries),
        (nameof(Preference), nameof(Preference), g => g.Preference),
        (nameof(ProducedNotice), nameof(ProducedNotice), g => g.ProducedNotice),
        (nameof(PublisherUrl), nameof(PublisherUrl), g => g.PublisherUrl),
        (nameof(RadioStationUrl), nameof(RadioStationUrl), g => g.RadioStationUrl),
        (nameof(Situation), nameof(Situation), g => g.Situation),
        (nameof(Studio), nameof(Studio), g => g.Studio),
        (nameof(Subtracks), nameof(Subtracks), g => g.Subtracks),
        (nameof(Tempo), nameof(Tempo), g => g.Tempo),
        (nameof(CustomTagField1), nameof(CustomTagField1), g => g.CustomTagField1),
        (nameof(CustomTagField2), nameof(CustomTagField2), g => g.CustomTagField2),
        (nameof(CustomTagField3), nameof(CustomTagField3), g => g.CustomTagField3),
        (nameof(CustomTagField4), nameof(CustomTagField4), g => g.CustomTagField4),
        (nameof(CustomTagField5), nameof(CustomTagField5), g => g.CustomTagField5),
        (nameof(CustomTagField6), nameof(CustomTagField6), g => g.CustomTagField6),
        (nameof(CustomTagField7), nameof(CustomTagField7), g => g.CustomTagField7),
        (nameof(CustomTagField8), nameof(CustomTagField8), g => g.CustomTagField8),
        (nameof(CustomTagField9), nameof(CustomTagField9), g => g.CustomTagField9),
        (nameof(CustomTagField10), nameof(CustomTagField10), g => g.CustomTagField10),
    ];

    /// <summary>
    /// The date fields: attribute and how to read the date from a getter.
    /// </summary>
    private static readonly (string Key, Func<ITagPropertyGetter, ImDate> Read)[] DateFields =
    [
        ("WM/Year", g => g.RecordingDate),
        ("WM/OriginalReleaseYear", g => g.OriginalRecordingDate),
        ("ReleaseDate", g => g.ReleaseDate),
        ("TaggingTime", g => g.TaggingTime),
    ];

    private readonly IIMTagSettings _iimTagSettings;
    /// <summary>
    /// Every attribute read by the last load, in file order, as text.
    /// </summary>
    private readonly List<PlainTagFrame> _fields = [];
    private readonly List<ImPictureFrame> _pictures = [];
    private readonly List<Id3V2POPMFrame> _ratingsList = [];

    public WmaTagNet(IIMTagSettings iimTagSettings)
    {
        _iimTagSettings = iimTagSettings;
    }

    public string Version { get; private set; } = string.Empty;
    public bool IsVbr { get; private set; }
    public byte Channels { get; private set; }
    /// <summary>
    /// True after a load that TagLibSharp does not flag as possibly corrupt; Clear sets it back.
    /// </summary>
    public bool Exists { get; set; }
    public int BitsPerSample { get; private set; }
    public long FileSize { get; private set; }
    public int Bitrate { get; private set; }
    public long Duration { get; private set; }
    public int SampleRate { get; private set; }
    public string ProfileName { get; private set; } = string.Empty;
    public long Filetime { get; private set; }
    public string Filetype { get; private set; } = string.Empty;
    public string Filename { get; private set; } = string.Empty;
    public bool IsValid { get; private set; }

    public void LoadFromStream(Stream stream, string filename, int offset = 0)
    {
        LoadFromStream(stream, filename, SeekOrigin.Begin, offset);
    }

    /// <summary>
    /// The stream, origin and offset are not used: TagLibSharp opens the file by name. A file that
    /// is not ASF throws (CorruptFileException) and leaves Exists false.
    /// </summary>
    public void LoadFromStream(Stream? stream, string filename, SeekOrigin origin, int offset)
    {
        Clear();
        Filetime = System.IO.File.GetLastWriteTime(filename).ToFileTime();
        FileSize = new FileInfo(filename).Length;

        using var file = new TagLib.Asf.File(filename, ReadStyle.Average);
        IsValid = !file.PossiblyCorrupt;
        if (file.PossiblyCorrupt)
        {
            return;
        }

        Version = file.Properties.Description;
        IsVbr = false;
        Channels = (byte)file.Properties.AudioChannels;
        BitsPerSample = file.Properties.BitsPerSample;
        Bitrate = file.Properties.AudioBitrate;
        Duration = (long)file.Properties.Duration.TotalSeconds;
        SampleRate = file.Properties.AudioSampleRate;
        ProfileName = file.Properties.Description;
        Filetype = file.Properties.Description;
        Filename = filename;

        var tag = (TagLib.Asf.Tag)file.GetTag(TagTypes.Asf, true);
        var description = tag.ContentDescriptionObject;
        AddField("Title", description.Title);
        AddField("Author", description.Author);
        AddField("Copyright", description.Copyright);
        AddField("Description", description.Description);
        // Pictures are binary and kept as pictures; other binary attributes have no text.
        foreach (var descriptor in tag.ExtendedContentDescriptionObject)
        {
            if (descriptor.Type != TagLib.Asf.DataType.Bytes)
            {
                AddField(descriptor.Name, descriptor.ToString());
            }
        }

        foreach (var pic in tag.Pictures)
        {
            _pictures.Add(new ImPictureFrame
            {
                Data = pic.Data.Data,
                Description = pic.Description,
                MIMEType = pic.MimeType,
                PictureType = (ImPictureTypes)(byte)pic.Type
            });
        }

        var rating = GetInt(RATING_KEY);
        if (rating >= 0)
        {
            _ratingsList.Add(new Id3V2POPMFrame("POPM") { EMail = RATING_EMAIL, Rating = RatingToPopm(rating) });
        }

        Exists = true;
    }

    /// <summary>
    /// Nothing to correct: WMA carries no ID3v2, APEv2 or ID3v1 tag.
    /// </summary>
    public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
    {
    }

    /// <summary>
    /// Empties the fields, pictures and rating and marks the tag as not loaded; the file on disk
    /// is not touched.
    /// </summary>
    public void Clear()
    {
        Exists = false;
        _fields.Clear();
        _pictures.Clear();
        _ratingsList.Clear();
    }

    /// <summary>
    /// Writes every field of the getter into the file: text, numbers, dates, the rating (as the
    /// 0 to 99 WM/SharedUserRating) and the pictures. Empty text, a number of 0 or less, an empty
    /// date, a zero rating and an empty (or null) picture list remove the attribute. The instance is not
    /// reloaded.
    /// </summary>
    public void SaveTag(string filename, ITagPropertyGetter getter)
    {
        var readOnlyRemoved = false;
        if (ValviDexHelpers.FileIsReadOnly(filename))
        {
            if (_iimTagSettings is { OverrideReadOnlyAttributeOnSave: true })
            {
                readOnlyRemoved = ValviDexHelpers.RemoveReadOnlyAttribute(filename);
            }

            if (!readOnlyRemoved)
            {
                throw new IOException("File is read only");
            }
        }

        using (var file = new TagLib.Asf.File(filename, ReadStyle.Average))
        {
            var tag = (TagLib.Asf.Tag)file.GetTag(TagTypes.Asf, true);
            foreach (var field in TextFields)
            {
                SetText(tag, field.Key, field.Read(getter));
            }

            foreach (var field in DateFields)
            {
                SetText(tag, field.Key, ValviDexHelpers.GetDateTimeStringForSave(field.Read(getter)));
            }

            SetText(tag, TRACK_KEY, Positive(getter.CurrentTrack));
            SetText(tag, TRACK_TOTAL_KEY, Positive(getter.TotalTracks));
            var cd = new ImTrackNumber { Current = getter.CurrentCd, Total = getter.TotalCds };
            SetText(tag, CD_KEY, cd.Current > 0 ? cd.ContentAsString(_iimTagSettings) : string.Empty);
            SetText(tag, nameof(Obscure), Positive(getter.Obscure));
            SetText(tag, nameof(ReleaseType), Positive((int)getter.ReleaseType));
            SetText(tag, nameof(Quality), Positive((int)getter.Quality));
            SetText(tag, nameof(Temperature), getter.Temperature > 0
                ? getter.Temperature.ToString("F2", CultureInfo.InvariantCulture)
                : string.Empty);
            SetText(tag, RATING_KEY, getter.Rating > 0 ? PopmToRating(getter.Rating).ToString(CultureInfo.InvariantCulture) : string.Empty);

            tag.Pictures = (getter.Pictures ?? []).Select(p => (IPicture)new Picture
            {
                Data = new ByteVector(p.Data),
                Description = p.Description,
                MimeType = p.MIMEType,
                Type = (PictureType)(byte)p.PictureType
            }).ToArray();

            try
            {
                file.Save();
            }
            catch (ArgumentOutOfRangeException)
            {
                // TagLibSharp cannot write padding of under 24 bytes, which it needs when the header
                // shrinks by less than that in a file with no padding (as ffmpeg writes it). With a
                // filler attribute the header grows and gets 4096 bytes of padding instead; saved
                // again without the filler, it shrinks into that padding.
                const string filler = "ZalreLia/Filler";
                tag.SetDescriptorString(filler, filler);
                file.Save();
                tag.RemoveDescriptors(filler);
                file.Save();
            }
        }

        if (readOnlyRemoved)
        {
            ValviDexHelpers.AddReadOnlyAttribute(filename);
        }
    }

    /// <summary>
    /// The four content description attributes go to their object; every other name is an
    /// extended content descriptor, which TagLibSharp removes when the value is empty. Extended
    /// descriptors whose name differs only in case (some encoders also write "title") are removed
    /// first, so the value written is the only one read back.
    /// </summary>
    private static void SetText(TagLib.Asf.Tag tag, string key, string value)
    {
        var sameNames = tag.ExtendedContentDescriptionObject
            .Select(d => d.Name)
            .Where(n => n.Equals(key, StringComparison.OrdinalIgnoreCase))
            .Distinct()
            .ToList();
        foreach (var name in sameNames)
        {
            tag.RemoveDescriptors(name);
        }

        var description = tag.ContentDescriptionObject;
        switch (key)
        {
            case "Title":
                description.Title = value;
                break;
            case "Author":
                description.Author = value;
                break;
            case "Copyright":
                description.Copyright = value;
                break;
            case "Description":
                description.Description = value;
                break;
            default:
                tag.SetDescriptorString(value, key);
                break;
        }
    }

    private static string Positive(int value) => value > 0 ? value.ToString(CultureInfo.InvariantCulture) : string.Empty;

    /// <summary>
    /// Maps the 0 to 99 WMA rating onto the POPM scale the way Windows Media Player does:
    /// 1 (one star) to 1, 25 to 64, 50 to 128, 75 to 196, 99 to 255; values in between go to the
    /// nearest star and 0 stays 0.
    /// </summary>
    private static byte RatingToPopm(int rating) => rating switch
    {
        <= 0 => 0,
        < 13 => 1,
        < 38 => 64,
        < 63 => 128,
        < 87 => 196,
        _ => 255
    };

    /// <summary>
    /// The inverse of RatingToPopm: 1 to 31 gives 1, up to 95 gives 25, up to 159 gives 50, up to
    /// 223 gives 75, and above that 99.
    /// </summary>
    private static int PopmToRating(int popm) => popm switch
    {
        < 32 => 1,
        < 96 => 25,
        < 160 => 50,
        < 224 => 75,
        _ => 99
    };

    private void AddField(string key, string? value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            _fields.Add(new PlainTagFrame(key, value, false));
        }
    }

    /// <summary>
    /// First attribute with that name, matched case-insensitively; empty when absent.
    /// </summary>
    private string GetString(string key)
    {
        var field = _fields.FirstOrDefault(f => f.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
        return field == null ? string.Empty : field.Value;
    }

    /// <summary>
    /// The text field named by the calling property, through TextFields.
    /// </summary>
    private string Text([CallerMemberName] string property = "")
    {
        return GetString(TextFields.First(f => f.Property == property).Key);
    }

    /// <summary>
    /// -1 when absent, 0 when the text is not a number.
    /// </summary>
    private int GetInt(string key)
    {
        var content = GetString(key);
        if (string.IsNullOrEmpty(content))
        {
            return -1;
        }

        int.TryParse(content, out var result);
        return result;
    }

    private ImTrackNumber GetTrack(string key)
    {
        var result = new ImTrackNumber { Current = -1, Total = -1 };
        var content = GetString(key);
        if (!string.IsNullOrEmpty(content))
        {
            result.Populate(content);
        }

        return result;
    }

    private ImDate GetDate(string key)
    {
        var result = default(ImDate);
        var content = GetString(key);
        if (!string.IsNullOrEmpty(content))
        {
            result.Populate(content);
        }

        return result;
    }

    public string Title => Text();
    public string Artist => Text();
    public string Copyright => Text();
    public string Comment => Text();
    public string Album => Text();
    public string AlbumArtist => Text();
    public string Genre => Text();
    public string ISRC => Text();
    public string Lyrics => Text();
    public string Subtitle => Text();
    public string Remix => Text();
    public string ArtistSortOrder => Text();
    public string AlbumSortOrder => Text();
    public string TitleSortOrder => Text();
    public string AlbumArtistSortOrder => Text();
    public string Bpm => Text();
    public string Composer => Text();
    public string Conductor => Text();
    public string EncodedBy => Text();
    public string Lyricist => Text();
    public string Mood => Text();
    public string OriginalFilename => Text();
    public string Publisher => Text();
    public string OriginalTitle => Text();
    public string OriginalArtist => Text();
    public string OriginalLyricist => Text();
    public string ArtistUrl => Text();
    public string AudioFileUrl => Text();
    public string CommercialUrl => Text();
    public string Language => Text();
    public string ContentGroupDescription => Text();
    public string InitialKey => Text();
    public string SoftwareSettings => Text();
    public string AlbumSubtitle => Text();
    public string CatalogNumber => Text();
    public string Puid => Text();
    public string MusicBrainzArtistId => Text();
    public string MusicBrainzAlbumId => Text();
    public string MusicBrainzRecordingId => Text();
    public string AcoustId => Text();
    public string AcoustIdFingerprint => Text();
    public string AccurateRipId => Text();
    public string Albumversion => Text();
    public string BandOrchestra => Text();
    public string Biography => Text();
    public string CdSubtitle => Text();
    public string DiscogsArtistId => Text();
    public string DiscogsReleaseId => Text();
    public string InvolvedPeoples => Text();
    public string Media => Text();
    public string MultipleArtists => Text();
    public string MusicianCreditsList => Text();
    public string Owner => Text();
    public string PartOfSeries => Text();
    public string Preference => Text();
    public string ProducedNotice => Text();
    public string PublisherUrl => Text();
    public string RadioStationUrl => Text();
    public string Situation => Text();
    public string Studio => Text();
    public string Subtracks => Text();
    public string Tempo => Text();
    public string CustomTagField1 => Text();
    public string CustomTagField2 => Text();
    public string CustomTagField3 => Text();
    public string CustomTagField4 => Text();
    public string CustomTagField5 => Text();
    public string CustomTagField6 => Text();
    public string CustomTagField7 => Text();
    public string CustomTagField8 => Text();
    public string CustomTagField9 => Text();
    public string CustomTagField10 => Text();

    /// <summary>
    /// WM/TrackNumber may hold "3" or "3/12"; a total found there wins over TrackTotal.
    /// </summary>
    public int CurrentTrack => GetTrack(TRACK_KEY).Current;

    public int TotalTracks
    {
        get
        {
            var total = GetTrack(TRACK_KEY).Total;
            return total > 0 ? total : GetInt(TRACK_TOTAL_KEY);
        }
    }

    /// <summary>
    /// WM/PartOfSet holds "1" or "1/2".
    /// </summary>
    public int CurrentCd => GetTrack(CD_KEY).Current;

    public int TotalCds => GetTrack(CD_KEY).Total;

    public int Rating => ValviDexHelpers.GetRatingFromList(_iimTagSettings, _ratingsList);

    public IEnumerable<IId3V2POPMFrame> Ratings => _ratingsList;

    public int Obscure => GetInt(nameof(Obscure));

    /// <summary>
    /// Absent gives 0 (not set), like every number of 0 or less.
    /// </summary>
    public ReleaseTypes ReleaseType => (ReleaseTypes)(byte)Math.Max(0, GetInt(nameof(ReleaseType)));

    public TrackQuality Quality => (TrackQuality)(byte)Math.Max(0, GetInt(nameof(Quality)));

    /// <summary>
    /// Invariant culture; absent or unparseable text gives 0.
    /// </summary>
    public float Temperature =>
        float.TryParse(GetString(nameof(Temperature)), NumberStyles.Float, CultureInfo.InvariantCulture, out var temperature) ? temperature : 0f;

    public ImDate RecordingDate => GetDate("WM/Year");

    public ImDate OriginalRecordingDate => GetDate("WM/OriginalReleaseYear");

    public ImDate ReleaseDate => GetDate("ReleaseDate");

    public ImDate TaggingTime => GetDate("TaggingTime");

    /// <summary>
    /// A new list holding the loaded pictures.
    /// </summary>
    public List<ImPictureFrame> Pictures => [.. _pictures];

    /// <summary>
    /// Every attribute read by the last load, as key and text.
    /// </summary>
    public List<PlainTagFrame> Frames => [.. _fields];
}
