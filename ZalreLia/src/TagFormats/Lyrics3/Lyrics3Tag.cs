/*
 * Reads and writes a Lyrics3 v2 tag, the block an MP3 may carry between its audio (or APEv2 tag)
 * and the ID3v1 tag. The block is "LYRICSBEGIN", then fields of a three-letter ID, a five-digit
 * size and that many ISO-8859-1 characters, and it ends with a six-digit size of everything from
 * "LYRICSBEGIN" on and "LYRICS200". The block is found from its end, so the loader is given the
 * offset where it ends. Of the tag fields only artist, title, album, comment, lyrics and lyricist
 * exist in Lyrics3; every other getter returns its empty value and every other setter does
 * nothing.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.TagFormats.Lyrics3;

public class Lyrics3Tag : ITagPropertySetter, ITagDictionary
{
    /// <summary>
    /// The fields in the order they are written after IND, each with the name Frames shows.
    /// </summary>
    private static readonly (string Id, string Name)[] FieldNames =
    [
        (Lyrics3Constants.LYRICS3_LYRICS, "Lyrics"),
        (Lyrics3Constants.LYRICS3_ADDITIONAL_INFORMATION, "Comment"),
        (Lyrics3Constants.LYRICS3_AUTHOR, "Lyricist"),
        (Lyrics3Constants.LYRICS3_ALBUM, "Album"),
        (Lyrics3Constants.LYRICS3_ARTIST, "Artist"),
        (Lyrics3Constants.LYRICS3_TITLE, "Title"),
        (Lyrics3Constants.LYRICS3_IMAGE_LINKS, "Image links")
    ];

    /// <summary>
    /// Width of the size in front of "LYRICS200".
    /// </summary>
    private const int TAG_SIZE_LENGTH = 6;

    /// <summary>
    /// A field header: three-letter ID and five-digit size.
    /// </summary>
    private const int FIELD_HEADER_SIZE = 3 + Lyrics3Constants.LYRICS3_FRAME_SIZE_LENGTH;

    /// <summary>
    /// A lyrics time stamp such as "[01:23]"; lyrics holding one are flagged as timed in IND.
    /// </summary>
    private static readonly Regex TimeStamp = new(@"\[\d\d:\d\d\]");

    private readonly Dictionary<string, string> _fields = new();
    private bool _exists;
    private long _offsetInStream;
    private long _size;

    public bool Exists => _exists;

    /// <summary>
    /// Stream position of "LYRICSBEGIN".
    /// </summary>
    public long OffsetInStream => _offsetInStream;

    /// <summary>
    /// Bytes of the whole block, from "LYRICSBEGIN" to "LYRICS200"; 0 when there is none.
    /// </summary>
    public long Size => _size;

    /// <summary>
    /// Reads the block that ends offset bytes from seekOrigin, e.g. SeekOrigin.End and -128 for a
    /// block before an ID3v1 tag. Without a valid footer and "LYRICSBEGIN" the tag stays empty
    /// and Exists false. A stream too short for the footer throws an IOException.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin, int offset)
    {
        Clear();
        stream.Seek(offset - Lyrics3Constants.LYRICS3_FOOTER_SIZE, seekOrigin);
        var footer = ReadText(stream, Lyrics3Constants.LYRICS3_FOOTER_SIZE);
        if (!footer.EndsWith(Lyrics3Constants.LYRICS3_FOOT, StringComparison.Ordinal)
            || !int.TryParse(footer.AsSpan(0, TAG_SIZE_LENGTH), NumberStyles.None, CultureInfo.InvariantCulture, out var bodySize))
        {
            return;
        }

        var start = stream.Position - Lyrics3Constants.LYRICS3_FOOTER_SIZE - bodySize;
        if (start < 0)
        {
            return;
        }

        stream.Position = start;
        var body = ReadText(stream, bodySize);
        if (!body.StartsWith(Lyrics3Constants.LYRICS3_HEAD_MARKER, StringComparison.Ordinal))
        {
            return;
        }

        // Fields follow one another up to the footer; reading stops at a size that is not a
        // number or runs past the block.
        var pos = Lyrics3Constants.LYRICS3_HEAD_MARKER.Length;
        while (pos + FIELD_HEADER_SIZE <= body.Length)
        {
            var id = body.Substring(pos, 3);
            if (!int.TryParse(body.AsSpan(pos + 3, Lyrics3Constants.LYRICS3_FRAME_SIZE_LENGTH), NumberStyles.None, CultureInfo.InvariantCulture, out var fieldSize)
                || pos + FIELD_HEADER_SIZE + fieldSize > body.Length)
            {
                break;
            }

            // IND only tells whether lyrics and time stamps are present; SaveToStream works it
            // out again from the lyrics.
            if (id != Lyrics3Constants.LYRICS3_INDICATION)
            {
                _fields[id] = body.Substring(pos + FIELD_HEADER_SIZE, fieldSize);
            }

            pos += FIELD_HEADER_SIZE + fieldSize;
        }

        _exists = true;
        _offsetInStream = start;
        _size = bodySize + Lyrics3Constants.LYRICS3_FOOTER_SIZE;
    }

    /// <summary>
    /// Writes the whole block at the stream's position: "LYRICSBEGIN", IND, every field that has
    /// text, the size and "LYRICS200". Characters outside ISO-8859-1 are written as '?'.
    /// </summary>
    public void SaveToStream(Stream stream)
    {
        var lyrics = GetField(Lyrics3Constants.LYRICS3_LYRICS);
        var block = new StringBuilder(Lyrics3Constants.LYRICS3_HEAD_MARKER_WRITE);
        block.Append(lyrics.Length > 0 ? '1' : '0');
        block.Append(TimeStamp.IsMatch(lyrics) ? '1' : '0');
        foreach (var (id, _) in FieldNames)
        {
            var value = GetField(id);
            if (value.Length > 0)
            {
                block.Append(id);
                block.Append(value.Length.ToString("D5", CultureInfo.InvariantCulture));
                block.Append(value);
            }
        }

        block.Append(block.Length.ToString("D6", CultureInfo.InvariantCulture));
        block.Append(Lyrics3Constants.LYRICS3_FOOT);
        var data = Encoding.Latin1.GetBytes(block.ToString());
        stream.Write(data, 0, data.Length);
    }

    public void Clear()
    {
        _fields.Clear();
        _exists = false;
        _offsetInStream = 0;
        _size = 0;
    }

    /// <summary>
    /// The fields that have text, in the order they are written.
    /// </summary>
    public List<PlainTagFrame> Frames
    {
        get
        {
            var frames = new List<PlainTagFrame>();
            foreach (var (id, name) in FieldNames)
            {
                var value = GetField(id);
                if (value.Length > 0)
                {
                    frames.Add(new PlainTagFrame(name, value));
                }
            }

            return frames;
        }
    }

    private static string ReadText(Stream stream, int count)
    {
        var data = new byte[count];
        stream.ReadExactly(data, 0, count);
        return Encoding.Latin1.GetString(data);
    }

    private string GetField(string id) => _fields.TryGetValue(id, out var value) ? value : string.Empty;

    /// <summary>
    /// An empty value removes the field; a longer one than five size digits allow is cut to
    /// 99,999 characters.
    /// </summary>
    private void SetField(string id, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            _fields.Remove(id);
            return;
        }

        _fields[id] = value.Length > Lyrics3Constants.LYRICS3_FRAME_MAX_LENGTH
            ? value[..Lyrics3Constants.LYRICS3_FRAME_MAX_LENGTH]
            : value;
    }

    #region Getters read by IMAudioFile

    public string Artist => GetField(Lyrics3Constants.LYRICS3_ARTIST);
    public string Title => GetField(Lyrics3Constants.LYRICS3_TITLE);
    public string Album => GetField(Lyrics3Constants.LYRICS3_ALBUM);
    public string Comment => GetField(Lyrics3Constants.LYRICS3_ADDITIONAL_INFORMATION);
    public string Genre => string.Empty;
    public int CurrentTrack => -1;
    public int TotalTracks => -1;
    public int CurrentCd => -1;
    public int TotalCds => -1;
    public int Rating => -1;
    public int Obscure => -1;
    public ReleaseTypes ReleaseType => ReleaseTypes.Unspecified;
    public TrackQuality Quality => TrackQuality.Unspecified;
    public ImDate OriginalRecordingDate => new();
    public ImDate RecordingDate => new();
    public ImDate TaggingTime => new();
    public ImDate ReleaseDate => new();

    #endregion

    #region ITagPropertySetter

    public void SetArtist(string value) => SetField(Lyrics3Constants.LYRICS3_ARTIST, value);
    public void SetTitle(string value) => SetField(Lyrics3Constants.LYRICS3_TITLE, value);
    public void SetAlbum(string value) => SetField(Lyrics3Constants.LYRICS3_ALBUM, value);
    public void SetComment(string value) => SetField(Lyrics3Constants.LYRICS3_ADDITIONAL_INFORMATION, value);
    public void SetLyrics(string value) => SetField(Lyrics3Constants.LYRICS3_LYRICS, value);
    public void SetLyricist(string value) => SetField(Lyrics3Constants.LYRICS3_AUTHOR, value);

    // Fields Lyrics3 has no place for.
    public void SetAccurateRipId(string value) { }
    public void SetAcoustId(string value) { }
    public void SetAcoustIdFingerprint(string value) { }
    public void SetAlbumArtist(string value) { }
    public void SetAlbumArtistSortOrder(string value) { }
    public void SetAlbumSortOrder(string value) { }
    public void SetAlbumSubtitle(string value) { }
    public void SetAlbumversion(string value) { }
    public void SetArtistSortOrder(string value) { }
    public void SetArtistUrl(string value) { }
    public void SetAudioFileUrl(string value) { }
    public void SetBandOrchestra(string value) { }
    public void SetBiography(string value) { }
    public void SetBpm(string value) { }
    public void SetCatalogNumber(string value) { }
    public void SetCdSubtitle(string value) { }
    public void SetCommercialUrl(string value) { }
    public void SetComposer(string value) { }
    public void SetConductor(string value) { }
    public void SetContentGroupDescription(string value) { }
    public void SetCopyright(string value) { }
    public void SetCustomTagField1(string value) { }
    public void SetCustomTagField2(string value) { }
    public void SetCustomTagField3(string value) { }
    public void SetCustomTagField4(string value) { }
    public void SetCustomTagField5(string value) { }
    public void SetCustomTagField6(string value) { }
    public void SetCustomTagField7(string value) { }
    public void SetCustomTagField8(string value) { }
    public void SetCustomTagField9(string value) { }
    public void SetCustomTagField10(string value) { }
    public void SetDiscogsArtistId(string value) { }
    public void SetDiscogsReleaseId(string value) { }
    public void SetEncodedBy(string value) { }
    public void SetGenre(string value) { }
    public void SetIsrc(string value) { }
    public void SetInitialKey(string value) { }
    public void SetInvolvedPeoples(string value) { }
    public void SetLanguage(string value) { }
    public void SetMedia(string value) { }
    public void SetMood(string value) { }
    public void SetMultipleArtists(string value) { }
    public void SetMusicBrainzAlbumId(string value) { }
    public void SetMusicBrainzArtistId(string value) { }
    public void SetMusicBrainzRecordingId(string value) { }
    public void SetMusicianCreditsList(string value) { }
    public void SetOriginalArtist(string value) { }
    public void SetOriginalFilename(string value) { }
    public void SetOriginalLyricist(string value) { }
    public void SetOriginalTitle(string value) { }
    public void SetOwner(string value) { }
    public void SetPartOfSeries(string value) { }
    public void SetPreference(string value) { }
    public void SetProducedNotice(string value) { }
    public void SetPublisher(string value) { }
    public void SetPublisherUrl(string value) { }
    public void SetPuid(string value) { }
    public void SetRadioStationUrl(string value) { }
    public void SetRemix(string value) { }
    public void SetSituation(string value) { }
    public void SetSoftwareSettings(string value) { }
    public void SetStudio(string value) { }
    public void SetSubtitle(string value) { }
    public void SetSubtracks(string value) { }
    public void SetTempo(string value) { }
    public void SetTitleSortOrder(string value) { }
    public void SetCd(ImTrackNumber cd) { }
    public void SetTrack(ImTrackNumber track) { }
    public void SetObscure(int obscure) { }
    public void SetOriginalRecordingDate(ImDate date) { }
    public void SetRecordingDate(ImDate date) { }
    public void SetReleaseDate(ImDate date) { }
    public void SetTaggingTime(ImDate date) { }
    public void SetPictures(List<ImPictureFrame> pictures) { }
    public void SetQuality(TrackQuality quality) { }
    public void SetRating(IEnumerable<IId3V2POPMFrame> ratings) { }
    public void SetReleaseType(ReleaseTypes releaseType) { }
    public void SetTemperature(float temperature) { }

    #endregion
}
