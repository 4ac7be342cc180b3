/*
 * Keeps a Vorbis comment block as an ordered list of key/content fields, with a picture list and a
 * derived list of rating frames alongside it, and exposes them through typed getters and setters.
 * LoadFromStream parses the vendor string, the comment count and each field, merging repeated
 * keys, then ConvertRatings rebuilds the rating frames from the H2_RATING and RATING fields.
 * SaveToStream writes the same layout back, and Size must count the same bytes it writes. Getters
 * try a list of candidate keys from VorbisFrameMapper in order, while setters write one fixed key,
 * or two, replacing a case-insensitive match or appending a new field. Pictures travel on their
 * own path, through LoadVorbisPictures or SetPictures, then PictureSize and SavePicturesToStream.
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
using ZalreLia.Helpers;
using ZalreLia.Interfaces;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats.Vorbis;

/// <summary>
/// The order of _commentFields is the order in which fields are written. The first match in that
/// list wins on every lookup.
/// </summary>
public class VorbisTag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
{
    /// <summary>
    /// Supplies rating and track-number formatting rules and the SaveTaggingTime switch. Members
    /// that pass it to helpers use the null-forgiving operator, so they assume it was set.
    /// </summary>
    private IIMTagSettings? _settings;
    /// <summary>
    /// Optional source of user-chosen keys for the ten custom fields. When it is null, custom
    /// getters read only the default key lists and setters write CUSTOM_n.
    /// </summary>
    private ICustomFieldMapper? _customFieldMapper;
    /// <summary>
    /// Offset that LoadFromStream was given, clamped so it is never negative. It is kept only to
    /// report through OffsetInStream.
    /// </summary>
    private long _offsetInStream;
    /// <summary>
    /// Every parsed or set comment field in insertion order. It is the single source that getters,
    /// setters, Size, SaveToStream and Frames all read.
    /// </summary>
    private readonly List<VorbisCommentField> _commentFields;
    /// <summary>
    /// Starts empty in the constructor, and LoadVorbisPictures replaces it with a new list. No
    /// member shown here sets it to null, although readers still guard against null.
    /// </summary>
    private List<VorbisPicture>? _pictureList;
    /// <summary>
    /// Derived cache of rating frames. It is rebuilt by ConvertRatings from the H2_RATING and
    /// RATING fields, so editing those fields through SetString alone leaves it stale until
    /// ConvertRatings runs again.
    /// </summary>
    private readonly List<Id3V2POPMFrame?> _ratingsList;

    public VorbisTag(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
    {
        _settings = iimTagSettings;
        _customFieldMapper = customFieldMapper;
        _commentFields = new List<VorbisCommentField>();
        _pictureList = new List<VorbisPicture>();
        _ratingsList = new List<Id3V2POPMFrame?>();
    }

    public bool IsFlac { get; set; }
    public long EndPosition { get; private set; }
    public List<VorbisPicture>? PictureList => _pictureList;
    public bool HasPictures => _pictureList != null && _pictureList.Count > 0;
    public string? VendorName { get; set; }
    /// <summary>
    /// Nulls the key and content of each field, clears each picture and blanks each rating's e-mail
    /// before emptying the lists. Objects that callers still hold through PictureList or Ratings
    /// are therefore emptied too.
    /// </summary>
    public void Clear()
    {
        foreach (var f in _commentFields)
        {
            f.Content = null;
            f.Key = null;
        }

        _commentFields.Clear();
        if (_pictureList != null)
        {
            foreach (var f in _pictureList)
            {
                f.Clear();
            }
        }

        _pictureList?.Clear();
        foreach (var f in _ratingsList)
        {
            // Entries here are built only by ConvertRatings and are never null, which the
            // null-forgiving operator relies on.
            f!.EMail = null;
        }

        _ratingsList.Clear();
    }

    /// <summary>
    /// Case-insensitive lookup of a single key. A missing key gives string.Empty rather than null.
    /// </summary>
    public string? GetNamedTag(string? key)
    {
        return GetTextContent(key);
    }

    /// <summary>
    /// Replaces the first case-insensitive match or appends a new field with the key exactly as
    /// given.
    /// </summary>
    public void SetNamedTag(string? key, string? value)
    {
        SetString(key, value);
    }

    /// <summary>
    /// Maps a 0–100 rating onto the 0–255 scale in steps of ten, rounding down to a bucket. For
    /// example, 45 falls in the range below 50 and gives 102, and anything of 100 or more gives
    /// 255.
    /// </summary>
    private static byte GetClosestRating(byte rating)
    {
        return rating switch
        {
            < 10 => 0,
            < 20 => 25,
            < 30 => 51,
            < 40 => 76,
            < 50 => 102,
            < 60 => 127,
            < 70 => 153,
            < 80 => 178,
            < 90 => 204,
            < 100 => 229,
            _ => 255,
        };
    }

    /// <summary>
    /// Inverse of GetClosestRating, but only for the eleven exact bucket values. 127 gives 50,
    /// while an in-between value such as 130, or the -1 that SetRating passes when there are no
    /// ratings, falls to the default and gives 0.
    /// </summary>
    private static byte GetRatingForCompatibility(int rating)
    {
        return rating switch
        {
            0 => 0,
            25 => 10,
            51 => 20,
            76 => 30,
            102 => 40,
            127 => 50,
            153 => 60,
            178 => 70,
            204 => 80,
            229 => 90,
            255 => 100,
            _ => 0,
        };
    }

    /// <summary>
    /// Rebuilds _ratingsList in two passes: first each ';'-separated entry of H2_RATING, then one
    /// extra frame from RATING if that field exists. After SetRating both fields exist, so the list
    /// holds the H2_RATING entries plus one trailing RATING-derived frame.
    /// </summary>
    private void ConvertRatings()
    {
        _ratingsList.Clear();
        var ratingTag = GetTextContent("H2_RATING");
        if (!string.IsNullOrEmpty(ratingTag))
        {
            // The text "a@x=204;150" gives two entries. The first has e-mail "a@x" and rating 204;
            // the second has no '=' and is handled by the else branch as an empty e-mail with
            // rating 150.
            var ratings = ratingTag.Split(';').ToList();
            foreach (var rating in ratings)
            {
                var position = rating.IndexOf('=');
                if (position != -1)
                {
                    var email = rating[..position];
                    // If parsing fails, result stays 0, so a malformed number becomes a zero
                    // rating instead of being skipped.
                    int.TryParse(rating[(position + 1)..], out int result);
                    var frame = new Id3V2POPMFrame("POPM")
                    {
                        EMail = email,
                        Rating = (byte)result,
                    };
                    _ratingsList.Add(frame);
                }
                else
                {
                    int.TryParse(rating, out int result);
                    var frame = new Id3V2POPMFrame("POPM")
                    {
                        EMail = string.Empty,
                        Rating = (byte)result,
                    };
                    _ratingsList.Add(frame);
                }
            }
        }

        // RATING is matched with a culture-sensitive case-insensitive comparison, unlike the
        // invariant comparison used by GetTextContent.
        var commentField = _commentFields.FirstOrDefault(x => x.Key!.Equals("RATING", StringComparison.CurrentCultureIgnoreCase));
        if (commentField == null) return;
        // A missing or unparseable value leaves ratingValue at 0, which still produces a frame
        // with rating 0. Only a negative number skips the frame.
        int.TryParse(commentField.Content, out int ratingValue);
        if (ratingValue < 0)
            return;
        var ratingFrame = new Id3V2POPMFrame("POPM")
        {
            EMail = string.Empty,
            Rating = GetClosestRating((byte)ratingValue),
        };
        _ratingsList.Add(ratingFrame);
    }

    /// <summary>
    /// Each offset points at one picture block in the stream. Blocks that load with no picture data
    /// are dropped, so the resulting list can be shorter than offsets.
    /// </summary>
    public void LoadVorbisPictures(Stream stream, List<long> offsets)
    {
        if (_pictureList is { Count: > 0 })
        {
            foreach (var f in _pictureList)
            {
                f.Clear();
            }

            _pictureList.Clear();
        }

        // A fresh list is assigned even when the old one was just cleared. Callers that kept the
        // previous PictureList reference keep the emptied old list.
        _pictureList = new List<VorbisPicture>();
        foreach (var offset in offsets)
        {
            var item = new VorbisPicture();
            item.LoadFromStream(stream, offset);
            if (item.PictureDataSize > 0)
            {
                _pictureList.Add(item);
            }
        }
    }

    /// <summary>
    /// Appends deep copies of every source field without clearing this tag first, so a key present
    /// in both tags appears twice. Pictures and ratings are not copied.
    /// </summary>
    public void CopyFrom(VorbisTag source)
    {
        foreach (var f in source._commentFields)
        {
            var item = new VorbisCommentField
            {
                Key = f.Key,
                Content = f.Content,
            };
            _commentFields.Add(item);
        }
    }

    /// <summary>
    /// Like CopyFrom, but only fields whose IsCopyNeeded is true are appended.
    /// </summary>
    public void CopyNeededFields(VorbisTag source)
    {
        foreach (var f in source._commentFields)
        {
            if (!f.IsCopyNeeded) continue;
            var item = new VorbisCommentField
            {
                Key = f.Key,
                Content = f.Content,
            };
            _commentFields.Add(item);
        }
    }

    /// <summary>
    /// Drops fields whose IsKnownField is true, except those whose IsReplayGainField is also true.
    /// Unknown fields stay untouched.
    /// </summary>
    public void ClearTag()
    {
        _commentFields.RemoveAll(f => f.IsKnownField && !f.IsReplayGainField);
    }

    /// <summary>
    /// Writes empty content to a fixed set of H2_ keys and the text "-1" to DISCTOTAL. Any key that
    /// is absent is appended as a new field, because SetString always leaves a field behind.
    /// </summary>
    public void ClearOldFields()
    {
        SetString("H2_RELEASE_TYPE", string.Empty);
        SetString("H2_OBSCURE", string.Empty);
        SetString("H2_CUSTOM_1", string.Empty);
        SetString("H2_CUSTOM_2", string.Empty);
        SetString("H2_CUSTOM_3", string.Empty);
        SetString("H2_CUSTOM_4", string.Empty);
        SetString("H2_CUSTOM_5", string.Empty);
        SetString("H2_TAGGING_TIME", string.Empty);
        SetString("H2_QUALITY", string.Empty);
        SetString("H2_PART_OF_SERIES", string.Empty);
        SetInteger("DISCTOTAL", -1);
    }

    /// <summary>
    /// The offset is relative to seekOrigin. With the default SeekOrigin.Current, parsing starts
    /// offset bytes past the stream's current position, not at an absolute position. The filename
    /// argument is not read here.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0)
    {
        // Get initial offset...
        _offsetInStream = offset < 0 ? 0 : offset;

        _commentFields.Clear();
        stream.Seek(_offsetInStream, seekOrigin);
        // The reader is created with leaveOpen set to true, so disposing it at the end of the
        // block leaves the caller's stream open. Its ASCII encoding makes ReadChars consume one
        // byte per character.
        using (var fileStreamReader = new BinaryReader(stream, Encoding.ASCII, true))
        {
            var vendorLength = fileStreamReader.ReadInt32();
            // Integers are read little-endian by BinaryReader. A negative length, or one longer
            // than the bytes left, is rejected before ReadChars can allocate or run past the end.
            if (vendorLength < 0 || vendorLength > stream.Length - stream.Position)
            {
                throw new InvalidDataException("Invalid Vorbis vendor length.");
            }

            VendorName = new string(fileStreamReader.ReadChars(vendorLength));
            var commentCount = fileStreamReader.ReadInt32();
            // Each comment needs at least a 4-byte length prefix, so more comments than remaining
            // bytes divided by 4 cannot fit. A negative count passes this check but makes the loop
            // run zero times.
            if (commentCount > (stream.Length - stream.Position) / 4)
            {
                throw new InvalidDataException("Invalid Vorbis comment count.");
            }
            for (var j = 0; j < commentCount; j++)
            {
                var item = new VorbisCommentField();
                item.LoadFromStream(stream, false);
                // Fields with no key are discarded here, which is why later lookups can use Key!
                // without a null check.
                if (string.IsNullOrEmpty(item.Key)) continue;
                // Duplicate detection is case-sensitive. "Artist" and "ARTIST" stay as separate
                // fields, while two "ARTIST" fields become one with content "A;B".
                var vorbisCommentField = _commentFields.FirstOrDefault(v => v.Key == item.Key);
                if (vorbisCommentField == null)
                {
                    _commentFields.Add(item);
                }
                else
                {
                    vorbisCommentField.SetContent(vorbisCommentField.Content + ";" + item.Content);
                }
            }
        }
        // Rating frames must be rebuilt only after every field is loaded, because both H2_RATING
        // and RATING may appear anywhere in the block.
        ConvertRatings();
        // Records where the comment block ends, so the caller can continue reading from here.
        EndPosition = stream.Position;
    }

    /// <summary>
    /// Output layout is an optional identifier, then a 4-byte vendor length, the vendor bytes, a
    /// 4-byte field count and each field. The count and the written fields share the Exists filter,
    /// so they always agree.
    /// </summary>
    public void SaveToStream(Stream stream)
    {
        var fieldCount = _commentFields.Where(k => k.Exists).Count();
        // Outside FLAC the block is prefixed with the Vorbis identifier, and the vendor string is
        // overwritten with a fixed value, replacing whatever was loaded.
        if (!IsFlac)
        {
            var bytes = Encoding.ASCII.GetBytes(VorbisConstants.VORBIS_TAG_ID);
            stream.Write(bytes, 0, bytes.Length);
            VendorName = "Xiph.Org libVorbis I 20020717";
        }

        // Only the integers go through the writer. The vendor bytes and the fields are written
        // straight to the stream, which works because the writer shares that stream.
        using var fileStreamWriter = new BinaryWriter(stream, Encoding.ASCII, true);
        // The length written is the character count. It matches the byte count that follows
        // because ASCII encoding produces one byte per character.
        var vendorLength = string.IsNullOrEmpty(VendorName) ? 0 : VendorName.Length;
        fileStreamWriter.Write(vendorLength);
        if (!string.IsNullOrEmpty(VendorName))
        {
            var vendorBytes = Encoding.ASCII.GetBytes(VendorName);
            stream.Write(vendorBytes, 0, vendorBytes.Length);
        }

        fileStreamWriter.Write(fieldCount);
        foreach (var f in _commentFields.Where(f => f.Exists))
        {
            f.SaveToStream(stream);
        }
    }

    /// <summary>
    /// Sums TotalFrameSize over the loaded pictures. An absent list gives 0, and this value is kept
    /// apart from Size.
    /// </summary>
    public int PictureSize
    {
        get
        {
            var size = 0;
            if (_pictureList != null)
            {
                foreach (var p in _pictureList)
                {
                    size += p.TotalFrameSize;
                }
            }
            return size;
        }
    }

    /// <summary>
    /// Writes the pictures in list order. Nothing is written when there is no list.
    /// </summary>
    public void SavePicturesToStream(Stream stream)
    {
        if (_pictureList == null) return;
        foreach (var picture in _pictureList)
        {
            picture.SaveToStream(stream, true);
        }
    }

    public long OffsetInStream => _offsetInStream;
    /// <summary>
    /// True as soon as any field is present, even one whose own Exists flag is false.
    /// </summary>
    public bool Exists => _commentFields.Count > 0;
    public string? Name => VendorName;
    public string? Version => "N/A";
    /// <summary>
    /// Mirrors SaveToStream apart from the identifier prefix written outside FLAC mode. The value
    /// is 4 bytes of vendor length, plus the vendor characters, plus 4 bytes of count, plus
    /// FrameSize of each field whose Exists is true. A vendor of 10 characters with no fields gives
    /// 18; no vendor gives 8.
    /// </summary>
    public long Size
    {
        get
        {
            int result;
            if (string.IsNullOrEmpty(VendorName))
            {
                result = 8;
            }
            else
            {
                result = 4 + VendorName.Length + 4;
            }
            foreach (var f in _commentFields)
            {
                if (f.Exists)
                {
                    result += (int)f.FrameSize;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Unlike SetString, the key match here is case-sensitive. Setting "artist" when "ARTIST"
    /// exists therefore appends a second field.
    /// </summary>
    public void SetField(string key, string? content)
    {
        var vorbisCommentField = _commentFields.FirstOrDefault(k => k.Key == key);
        if (vorbisCommentField != null)
        {
            vorbisCommentField.Content = content;
        }
        else
        {
            vorbisCommentField = new VorbisCommentField { Key = key, Content = content };
            _commentFields.Add(vorbisCommentField);
        }
    }

    /// <summary>
    /// Matching ignores case under the invariant culture. A missing key gives string.Empty, but a
    /// found field with null content still returns null.
    /// </summary>
    private string? GetTextContent(string? key)
    {
        var vorbisCommentField = _commentFields.FirstOrDefault(i => i.Key!.Equals(key, StringComparison.InvariantCultureIgnoreCase));
        return vorbisCommentField != null ? vorbisCommentField.Content : string.Empty;
    }

    /// <summary>
    /// Keys are tried in the order of the list, and the first exact, case-sensitive match wins even
    /// if its content is empty. When nothing matches the result is string.Empty.
    /// </summary>
    private string? GetContent(IEnumerable<string?> list)
    {
        foreach (var key in list)
        {
            var vorbisCommentField = _commentFields.FirstOrDefault(i => i.Key == key);
            if (vorbisCommentField != null)
            {
                return vorbisCommentField.Content;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Starts with Current and Total at -1, so a tag without the field reports -1 for both.
    /// Otherwise ImTrackNumber.Populate parses the text.
    /// </summary>
    private ImTrackNumber GetTrackContent(IEnumerable<string> list)
    {
        var result = new ImTrackNumber { Current = -1, Total = -1 };
        var content = GetContent(list);
        if (string.IsNullOrEmpty(content))
        {
            return result;
        }

        result.Populate(content);
        return result;
    }

    /// <summary>
    /// A missing or empty value gives -1. Text that does not parse gives 0 through TryParse, so the
    /// two cases stay distinguishable.
    /// </summary>
    private int GetValue(IEnumerable<string?> list)
    {
        var content = GetContent(list);
        if (string.IsNullOrEmpty(content))
        {
            return -1;
        }

        int.TryParse(content, out var result);
        return result;
    }

    /// <summary>
    /// A missing value yields a default ImDate; otherwise ImDate.Populate parses the text.
    /// </summary>
    private ImDate GetImDate(IEnumerable<string?> list)
    {
        var content = GetContent(list);
        if (string.IsNullOrEmpty(content))
        {
            return new ImDate();
        }

        var result = new ImDate();
        result.Populate(content);
        return result;
    }

    /// <summary>
    /// The user-mapped key is tried first, case-insensitively. Only when it is missing or empty
    /// does the default key list decide, so a mapped value overrides the built-in keys.
    /// </summary>
    private string? GetCustomFrame(IEnumerable<string?> list, string? custKey)
    {
        var keyedContent = GetTextContent(custKey);
        if (string.IsNullOrEmpty(keyedContent))
        {
            keyedContent = GetContent(list);
        }

        return keyedContent;
    }

    #region Properties
    public string? Artist => GetContent(VorbisFrameMapper.FrameConverter.ArtistList);
    public string? Title => GetContent(VorbisFrameMapper.FrameConverter.TitleList);
    public string? Album => GetContent(VorbisFrameMapper.FrameConverter.AlbumList);
    public string? Comment => GetContent(VorbisFrameMapper.FrameConverter.CommentList);
    public string? Genre => GetContent(VorbisFrameMapper.FrameConverter.GenreList);
    public string? ISRC => GetContent(VorbisFrameMapper.FrameConverter.IsrcList);
    public string? Lyrics => GetContent(VorbisFrameMapper.FrameConverter.LyricsList);
    public string? Subtitle => GetContent(VorbisFrameMapper.FrameConverter.SubtitleList);
    public string? AlbumArtist => GetContent(VorbisFrameMapper.FrameConverter.AlbumArtistList);
    public string? Remix => GetContent(VorbisFrameMapper.FrameConverter.RemixList);
    public string? ArtistSortOrder => GetContent(VorbisFrameMapper.FrameConverter.ArtistSortOrderList);
    public string? AlbumSortOrder => GetContent(VorbisFrameMapper.FrameConverter.AlbumSortOrderList);
    public string? TitleSortOrder => GetContent(VorbisFrameMapper.FrameConverter.TitleSortOrderList);
    public string? BandOrchestra => GetContent(VorbisFrameMapper.FrameConverter.BandOrchestraList);
    public string? Biography => GetContent(VorbisFrameMapper.FrameConverter.BiographyList);
    public string? Bpm => GetContent(VorbisFrameMapper.FrameConverter.BpmList);
    public string? Composer => GetContent(VorbisFrameMapper.FrameConverter.ComposerList);
    public string? Conductor => GetContent(VorbisFrameMapper.FrameConverter.ConductorList);
    public string? Copyright => GetContent(VorbisFrameMapper.FrameConverter.CopyrightList);
    public string? EncodedBy => GetContent(VorbisFrameMapper.FrameConverter.EncodedByList);
    public string? Lyricist => GetContent(VorbisFrameMapper.FrameConverter.LyricistList);
    public string? Mood => GetContent(VorbisFrameMapper.FrameConverter.MoodList);
    public string? OriginalFilename => GetContent(VorbisFrameMapper.FrameConverter.OriginalFilenameList);
    public string? Preference => GetContent(VorbisFrameMapper.FrameConverter.PreferenceList);
    public string? Publisher => GetContent(VorbisFrameMapper.FrameConverter.PublisherList);
    public string? Situation => GetContent(VorbisFrameMapper.FrameConverter.SituationList);
    public string? Studio => GetContent(VorbisFrameMapper.FrameConverter.StudioList);
    public string? Tempo => GetContent(VorbisFrameMapper.FrameConverter.TempoList);

    /// <summary>
    /// Read with the invariant culture; absent or unparseable text gives 0.
    /// </summary>
    public float Temperature =>
        float.TryParse(GetContent(VorbisFrameMapper.FrameConverter.TemperatureList), NumberStyles.Float, CultureInfo.InvariantCulture, out var temperature)
            ? temperature
            : 0f;
    public string? OriginalTitle => GetContent(VorbisFrameMapper.FrameConverter.OriginalTitleList);
    public string? OriginalArtist => GetContent(VorbisFrameMapper.FrameConverter.OriginalArtistList);
    public string? ArtistUrl => GetContent(VorbisFrameMapper.FrameConverter.ArtistUrlList);
    public string? AudioFileUrl => GetContent(VorbisFrameMapper.FrameConverter.AudioFileUrlList);
    public string? OriginalLyricist => GetContent(VorbisFrameMapper.FrameConverter.OriginalLyricistList);
    public string? Language => GetContent(VorbisFrameMapper.FrameConverter.LanguageList);
    public string? PartOfSeries => GetContent(VorbisFrameMapper.FrameConverter.PartOfSeriesList);
    public string? Subtracks => GetContent(VorbisFrameMapper.FrameConverter.SubtracksList);
    public int CurrentTrack
    {
        get
        {
            // Falls back to a plain TRACKNUMBER parse only when the mapper keys give no positive
            // number. If that parse also fails, including on text like "3/12", the result is -1.
            var current = GetTrackContent(VorbisFrameMapper.FrameConverter.TrackNumberList!).Current;
            if (current > 0) return current;
            return int.TryParse(GetTextContent("TRACKNUMBER"), out current) ? current : -1;
        }
    }

    public int TotalTracks
    {
        get
        {
            // Same fallback pattern as CurrentTrack, using TRACKTOTAL as the second source.
            var total = GetTrackContent(VorbisFrameMapper.FrameConverter.TrackNumberList!).Total;
            if (total > 0) return total;
            return int.TryParse(GetTextContent("TRACKTOTAL"), out total) ? total : -1;
        }
    }

    public int CurrentCd
    {
        get
        {
            // Uses the CD key list first, then CDNUMBER, and gives -1 when neither yields a
            // number.
            var current = GetTrackContent(VorbisFrameMapper.FrameConverter.CdList!).Current;
            if (current > 0) return current;
            return int.TryParse(GetTextContent("CDNUMBER"), out current) ? current : -1;
        }
    }

    public int TotalCds
    {
        get
        {
            // After the CD key list, the sources are tried in order: DISCTOTAL, CDCOUNT, then
            // TOTALDISCS. Any parse that succeeds is returned, including the "-1" that
            // ClearOldFields writes into DISCTOTAL.
            var total = GetTrackContent(VorbisFrameMapper.FrameConverter.CdList!).Total;
            if (total > 0) return total;
            if (int.TryParse(GetTextContent("DISCTOTAL"), out total)) return total;
            if (int.TryParse(GetTextContent("CDCOUNT"), out total)) return total;
            return int.TryParse(GetTextContent("TOTALDISCS"), out total) ? total : -1;
        }
    }

    /// <summary>
    /// Choosing one rating from the frame list is left to the helper and the settings. The list is
    /// only as current as the last ConvertRatings call.
    /// </summary>
    public int Rating => ValviDexHelpers.GetRatingFromList(_settings!, _ratingsList);
    public IEnumerable<IId3V2POPMFrame?> Ratings => _ratingsList;
    public int Obscure => GetValue(VorbisFrameMapper.FrameConverter.ObscureList);
    public string? AlbumSubtitle => GetContent(VorbisFrameMapper.FrameConverter.AlbumSubtitleList);
    public string? Media => GetContent(VorbisFrameMapper.FrameConverter.MediaList);
    public string? SoftwareSettings => GetContent(VorbisFrameMapper.FrameConverter.SoftwareSettingsList);
    public string? AlbumArtistSortOrder => GetContent(VorbisFrameMapper.FrameConverter.AlbumArtistSortOrderList);
    /// <summary>
    /// Each custom field reads the user-mapped key before its default key list when a mapper is
    /// present.
    /// </summary>
    public string? CustomTagField1 => _customFieldMapper != null ? GetCustomFrame(VorbisFrameMapper.FrameConverter.Custom1List, _customFieldMapper.CustomFieldMap1) : GetContent(VorbisFrameMapper.FrameConverter.Custom1List);
    public string? CustomTagField2 => _customFieldMapper != null ? GetCustomFrame(VorbisFrameMapper.FrameConverter.Custom2List, _customFieldMapper.CustomFieldMap2) : GetContent(VorbisFrameMapper.FrameConverter.Custom2List);
    public string? CustomTagField3 => _customFieldMapper != null ? GetCustomFrame(VorbisFrameMapper.FrameConverter.Custom3List, _customFieldMapper.CustomFieldMap3) : GetContent(VorbisFrameMapper.FrameConverter.Custom3List);
    public string? CustomTagField4 => _customFieldMapper != null ? GetCustomFrame(VorbisFrameMapper.FrameConverter.Custom4List, _customFieldMapper.CustomFieldMap4) : GetContent(VorbisFrameMapper.FrameConverter.Custom4List);
    public string? CustomTagField5 => _customFieldMapper != null ? GetCustomFrame(VorbisFrameMapper.FrameConverter.Custom5List, _customFieldMapper.CustomFieldMap5) : GetContent(VorbisFrameMapper.FrameConverter.Custom5List);
    public string? CustomTagField6 => _customFieldMapper != null ? GetCustomFrame(VorbisFrameMapper.FrameConverter.Custom6List, _customFieldMapper.CustomFieldMap6) : GetContent(VorbisFrameMapper.FrameConverter.Custom6List);
    public string? CustomTagField7 => _customFieldMapper != null ? GetCustomFrame(VorbisFrameMapper.FrameConverter.Custom7List, _customFieldMapper.CustomFieldMap7) : GetContent(VorbisFrameMapper.FrameConverter.Custom7List);
    public string? CustomTagField8 => _customFieldMapper != null ? GetCustomFrame(VorbisFrameMapper.FrameConverter.Custom8List, _customFieldMapper.CustomFieldMap8) : GetContent(VorbisFrameMapper.FrameConverter.Custom8List);
    public string? CustomTagField9 => _customFieldMapper != null ? GetCustomFrame(VorbisFrameMapper.FrameConverter.Custom9List, _customFieldMapper.CustomFieldMap9) : GetContent(VorbisFrameMapper.FrameConverter.Custom9List);
    public string? CustomTagField10 => _customFieldMapper != null ? GetCustomFrame(VorbisFrameMapper.FrameConverter.Custom10List, _customFieldMapper.CustomFieldMap10) : GetContent(VorbisFrameMapper.FrameConverter.Custom10List);
    public string? InitialKey => GetContent(VorbisFrameMapper.FrameConverter.InitialKeyList);
    public string? Albumversion => GetContent(VorbisFrameMapper.FrameConverter.AlbumVersionList);
    public string? ContentGroupDescription => GetContent(VorbisFrameMapper.FrameConverter.ContentGroupDescriptionList);
    public string? CommercialUrl => GetContent(VorbisFrameMapper.FrameConverter.CommercialUrlList);
    public string? RadioStationUrl => GetContent(VorbisFrameMapper.FrameConverter.RadioStationUrlList);
    public string? PublisherUrl => GetContent(VorbisFrameMapper.FrameConverter.PublisherUrlList);
    public string? InvolvedPeoples => GetContent(VorbisFrameMapper.FrameConverter.InvolvedPeoplesList);
    public string? MusicianCreditsList => GetContent(VorbisFrameMapper.FrameConverter.MusicianCreditsList);
    public string? Owner => GetContent(VorbisFrameMapper.FrameConverter.OwnerList);
    public string? ProducedNotice => GetContent(VorbisFrameMapper.FrameConverter.ProducedNoticeList);
    public string? CatalogNumber => GetContent(VorbisFrameMapper.FrameConverter.CatalogNumberList);
    public string? MultipleArtists => GetContent(VorbisFrameMapper.FrameConverter.MultipleArtistList);
    public string? Puid => GetContent(VorbisFrameMapper.FrameConverter.PuidList);
    public string? MusicBrainzArtistId => GetContent(VorbisFrameMapper.FrameConverter.MbArtistIdList);
    public string? MusicBrainzAlbumId => GetContent(VorbisFrameMapper.FrameConverter.MbAlbumIdList);
    public string? MusicBrainzRecordingId => GetContent(VorbisFrameMapper.FrameConverter.MbRecordingIdList);
    public string? DiscogsReleaseId => GetContent(VorbisFrameMapper.FrameConverter.DiscogsReleaseIdList);
    public string? DiscogsArtistId => GetContent(VorbisFrameMapper.FrameConverter.DiscogsArtistIdList);
    public string? CdSubtitle => GetContent(VorbisFrameMapper.FrameConverter.CdSubtiteList);
    public string? AcoustIdFingerprint => GetContent(VorbisFrameMapper.FrameConverter.AcoustIdFingerprintList);
    public string? AcoustId => GetContent(VorbisFrameMapper.FrameConverter.AcoustIdList);
    public string? AccurateRipId => GetContent(VorbisFrameMapper.FrameConverter.AccurateRipIdList);
    public ReleaseTypes ReleaseType
    {
        // GetValue's number is narrowed to a byte before the enum cast, so only its low eight bits
        // decide the release type.
        get => (ReleaseTypes)(byte)GetValue(VorbisFrameMapper.FrameConverter.ReleaseTypeList);
    }

    public TrackQuality Quality
    {
        get => (TrackQuality)(byte)GetValue(VorbisFrameMapper.FrameConverter.QualityList);
    }

    /// <summary>
    /// Builds a new list of mapped frames on every read. Changing the returned list does not change
    /// the stored pictures.
    /// </summary>
    public List<ImPictureFrame?> Pictures
    {
        get
        {
            var result = new List<ImPictureFrame?>();
            if (this._pictureList != null)
            {
                foreach (var p in this._pictureList)
                {
                    result.Add(p.MapToImPictureFrame());
                }
            }
            return result;
        }
    }

    public ImDate OriginalRecordingDate => GetImDate(VorbisFrameMapper.FrameConverter.OriginalRecordingDateList);
    public ImDate RecordingDate => GetImDate(VorbisFrameMapper.FrameConverter.RecordingDateList);
    public ImDate TaggingTime => GetImDate(VorbisFrameMapper.FrameConverter.TaggingTimeList);
    public ImDate ReleaseDate => GetImDate(VorbisFrameMapper.FrameConverter.ReleaseDateList);

    /// <summary>
    /// Every typed setter ends here. A case-insensitive match is overwritten in place and keeps its
    /// original key spelling and position; otherwise a new field is appended at the end with the
    /// given spelling.
    /// </summary>
    private void SetString(string? key, string? content)
    {
        var vorbisCommentField = _commentFields.FirstOrDefault(k => k.Key!.Equals(key, StringComparison.InvariantCultureIgnoreCase));
        if (vorbisCommentField != null)
        {
            vorbisCommentField.Content = content;
        }
        else
        {
            vorbisCommentField = new VorbisCommentField { Key = key, Content = content };
            _commentFields.Add(vorbisCommentField);
        }
    }

    private void SetInteger(string? key, int content)
    {
        // ToString without a culture argument formats with the current culture.
        SetString(key, content.ToString());
    }

    private void SetDate(string? key, ImDate date)
    {
        // Date-to-text formatting is left to the helper, so the stored form follows its rules.
        SetString(key, ValviDexHelpers.GetDateTimeStringForSave(date));
    }

    public void SetArtist(string? artist)
    {
        SetString("ARTIST", artist);
    }

    public void SetTitle(string? title)
    {
        SetString("TITLE", title);
    }

    public void SetAlbum(string? album)
    {
        SetString("ALBUM", album);
    }

    public void SetComment(string? comment)
    {
        SetString("COMMENT", comment);
    }

    public void SetGenre(string? genre)
    {
        SetString("GENRE", genre);
    }

    public void SetIsrc(string? isrc)
    {
        SetString("ISRC", isrc);
    }

    public void SetLyrics(string? lyrics)
    {
        SetString("LYRICS", lyrics);
    }

    public void SetSubtitle(string? subtitle)
    {
        SetString("SUBTITLE", subtitle);
    }

    /// <summary>
    /// Both spellings are written so that readers looking for either key find the same value.
    /// </summary>
    public void SetAlbumArtist(string? albumArtist)
    {
        SetString("ALBUM ARTIST", albumArtist);
        SetString("ALBUMARTIST", albumArtist);
    }

    /// <summary>
    /// Writes the value under both remix keys, keeping them in step.
    /// </summary>
    public void SetRemix(string? remix)
    {
        SetString("REMIXEDBY", remix);
        SetString("INTERPRETED, REMIXED, OR OTHERWISE MODIFIED BY", remix);
    }

    public void SetArtistSortOrder(string? artistSortOrder)
    {
        SetString("ARTISTSORT", artistSortOrder);
    }

    public void SetAlbumSortOrder(string? albumSortOrder)
    {
        SetString("ALBUMSORTORDER", albumSortOrder);
    }

    public void SetTitleSortOrder(string? titleSortOrder)
    {
        SetString("TITLESORTORDER", titleSortOrder);
    }

    public void SetBandOrchestra(string? bandOrchestra)
    {
        SetString("ENSEMBLE", bandOrchestra);
    }

    public void SetBiography(string? biography)
    {
        SetString("BIOGRAPHY", biography);
    }

    public void SetBpm(string? bpm)
    {
        SetString("BPM", bpm);
    }

    public void SetComposer(string? composer)
    {
        SetString("COMPOSER", composer);
    }

    public void SetConductor(string? conductor)
    {
        SetString("CONDUCTOR", conductor);
    }

    public void SetCopyright(string? copyright)
    {
        SetString("COPYRIGHT", copyright);
    }

    public void SetEncodedBy(string? encodedBy)
    {
        SetString("ENCODED-BY", encodedBy);
    }

    public void SetLyricist(string? lyricist)
    {
        SetString("LYRICIST", lyricist);
    }

    public void SetMood(string? mood)
    {
        SetString("MOOD", mood);
    }

    public void SetOriginalFilename(string? originalFilename)
    {
        SetString("ORIGINALFILENAME", originalFilename);
    }

    public void SetPreference(string? preference)
    {
        SetString("PREFERENCE", preference);
    }

    public void SetPublisher(string? publisher)
    {
        SetString("PUBLISHER", publisher);
    }

    public void SetSituation(string? situation)
    {
        SetString("SITUATION", situation);
    }

    /// <summary>
    /// The studio is stored under the LOCATION key.
    /// </summary>
    public void SetStudio(string? studio)
    {
        SetString("LOCATION", studio);
    }

    public void SetTempo(string? tempo)
    {
        SetString("TEMPO", tempo);
    }

    /// <summary>
    /// Stored with two decimals and the invariant culture, as OggAudioFileNet does; 0 is stored as
    /// an empty value.
    /// </summary>
    public void SetTemperature(float temperature)
    {
        SetString("TEMPERATURE", temperature == 0f ? string.Empty : temperature.ToString("F2", CultureInfo.InvariantCulture));
    }

    public void SetOriginalTitle(string? originalTitle)
    {
        SetString("ORIGINALTITLE", originalTitle);
    }

    public void SetOriginalArtist(string? originalArtist)
    {
        SetString("ORIGINALARTIST", originalArtist);
    }

    public void SetArtistUrl(string? artistUrl)
    {
        SetString("AUTHORURL", artistUrl);
    }

    public void SetAudioFileUrl(string? audioFileUrl)
    {
        SetString("AUDIOFILEURL", audioFileUrl);
    }

    public void SetOriginalLyricist(string? originalLyricist)
    {
        SetString("ORIGINALLYRICIST", originalLyricist);
    }

    public void SetLanguage(string? language)
    {
        SetString("LANGUAGE", language);
    }

    public void SetPartOfSeries(string? partOfSeries)
    {
        SetString("PART_OF_SERIES", partOfSeries);
    }

    public void SetSubtracks(string? subtracks)
    {
        SetString("H2_SUBTRACKS", subtracks);
    }

    /// <summary>
    /// Only TRACKNUMBER is written; the formatted text comes from ImTrackNumber under the settings,
    /// and no separate TRACKTOTAL is set.
    /// </summary>
    public void SetTrack(ImTrackNumber track)
    {
        SetString("TRACKNUMBER", track.ContentAsString(_settings!));
    }

    /// <summary>
    /// A total of 0 or more is written to both DISCTOTAL and TOTALDISCS. A negative total removes
    /// both fields so TotalCds cannot read a stale count; CDCOUNT is left as it is.
    /// </summary>
    public void SetCd(ImTrackNumber cd)
    {
        SetString("DISCNUMBER", cd.ContentAsString(_settings!));
        if (cd.Total >= 0)
        {
            SetInteger("DISCTOTAL", cd.Total);
            SetInteger("TOTALDISCS", cd.Total);
            return;
        }

        // Remove deletes only the first match, so a second field with the same key in a different
        // case would remain.
        var vorbisCommentField = _commentFields.FirstOrDefault(k => k.Key!.Equals("DISCTOTAL", StringComparison.InvariantCultureIgnoreCase));
        if (vorbisCommentField != null)
        {
            _commentFields.Remove(vorbisCommentField);
        }

        vorbisCommentField = _commentFields.FirstOrDefault(k => k.Key!.Equals("TOTALDISCS", StringComparison.InvariantCultureIgnoreCase));
        if (vorbisCommentField != null)
        {
            _commentFields.Remove(vorbisCommentField);
        }
    }

    /// <summary>
    /// Serializes every rating as "email=rating" joined by ';', writes the first rating's 0–100
    /// equivalent to RATING, then rebuilds the cache. For example, one rating of 204 for "a@x"
    /// stores H2_RATING "a@x=204" and RATING "80", and ConvertRatings then yields frames ("a@x",
    /// 204) and ("", 204).
    /// </summary>
    public void SetRating(IEnumerable<IId3V2POPMFrame?> ratings)
    {
        var ratingsTag = string.Empty;
        var firstRating = -1;
        foreach (var f in ratings)
        {
            ratingsTag += $"{f!.EMail}={f.Rating}";
            ratingsTag += ";";
            if (firstRating == -1)
            {
                firstRating = f.Rating;
            }
        }

        if (!string.IsNullOrEmpty(ratingsTag))
        {
            // Strips the trailing ';' that the loop appends after every entry.
            ratingsTag = ratingsTag[..^1];
        }

        SetString("H2_RATING", ratingsTag);
        // With no ratings, firstRating stays -1, which maps to 0. RATING becomes "0" and the
        // rebuilt cache holds one frame with rating 0.
        var closestRating = GetRatingForCompatibility(firstRating);
        SetString("RATING", closestRating.ToString());
        // Without this call, Rating and Ratings would keep describing the values from before this
        // change.
        ConvertRatings();
    }

    public void SetObscure(int obscure)
    {
        SetInteger("OBSCURE", obscure);
    }

    public void SetReleaseType(ReleaseTypes releaseType)
    {
        SetInteger("RELEASE_TYPE", (int)releaseType);
    }

    public void SetQuality(TrackQuality quality)
    {
        SetInteger("QUALITY", (int)quality);
    }

    public void SetAlbumSubtitle(string? albumSubtitle)
    {
        SetString("ALBUMSUBTITLE", albumSubtitle);
    }

    public void SetMedia(string? media)
    {
        SetString("SOURCEMEDIA", media);
    }

    public void SetSoftwareSettings(string? softwareSettings)
    {
        SetString("ENCODING", softwareSettings);
    }

    public void SetAlbumArtistSortOrder(string? albumArtistSortOrder)
    {
        SetString("ALBUMARTISTSORT", albumArtistSortOrder);
    }

    /// <summary>
    /// Writes to the mapper's key when one is set and non-empty, otherwise to CUSTOM_1. The other
    /// nine custom setters follow the same pattern.
    /// </summary>
    public void SetCustomTagField1(string? customTagField1)
    {
        var customFieldKey = string.Empty;
        if (_customFieldMapper != null)
        {
            customFieldKey = _customFieldMapper.CustomFieldMap1;
        }

        if (string.IsNullOrEmpty(customFieldKey))
        {
            customFieldKey = "CUSTOM_1";
        }

        SetString(customFieldKey, customTagField1);
    }

    public void SetCustomTagField2(string? customTagField2)
    {
        var customFieldKey = string.Empty;
        if (_customFieldMapper != null)
        {
            customFieldKey = _customFieldMapper.CustomFieldMap2;
        }

        if (string.IsNullOrEmpty(customFieldKey))
        {
            customFieldKey = "CUSTOM_2";
        }

        SetString(customFieldKey, customTagField2);
    }

    public void SetCustomTagField3(string? customTagField3)
    {
        var customFieldKey = string.Empty;
        if (_customFieldMapper != null)
        {
            customFieldKey = _customFieldMapper.CustomFieldMap3;
        }

        if (string.IsNullOrEmpty(customFieldKey))
        {
            customFieldKey = "CUSTOM_3";
        }

        SetString(customFieldKey, customTagField3);
    }

    public void SetCustomTagField4(string? customTagField4)
    {
        var customFieldKey = string.Empty;
        if (_customFieldMapper != null)
        {
            customFieldKey = _customFieldMapper.CustomFieldMap4;
        }

        if (string.IsNullOrEmpty(customFieldKey))
        {
            customFieldKey = "CUSTOM_4";
        }

        SetString(customFieldKey, customTagField4);
    }

    public void SetCustomTagField5(string? customTagField5)
    {
        var customFieldKey = string.Empty;
        if (_customFieldMapper != null)
        {
            customFieldKey = _customFieldMapper.CustomFieldMap5;
        }

        if (string.IsNullOrEmpty(customFieldKey))
        {
            customFieldKey = "CUSTOM_5";
        }

        SetString(customFieldKey, customTagField5);
    }

    public void SetCustomTagField6(string? customTagField6)
    {
        var customFieldKey = string.Empty;
        if (_customFieldMapper != null)
        {
            customFieldKey = _customFieldMapper.CustomFieldMap6;
        }

        if (string.IsNullOrEmpty(customFieldKey))
        {
            customFieldKey = "CUSTOM_6";
        }

        SetString(customFieldKey, customTagField6);
    }

    public void SetCustomTagField7(string? customTagField7)
    {
        var customFieldKey = string.Empty;
        if (_customFieldMapper != null)
        {
            customFieldKey = _customFieldMapper.CustomFieldMap7;
        }

        if (string.IsNullOrEmpty(customFieldKey))
        {
            customFieldKey = "CUSTOM_7";
        }

        SetString(customFieldKey, customTagField7);
    }

    public void SetCustomTagField8(string? customTagField8)
    {
        var customFieldKey = string.Empty;
        if (_customFieldMapper != null)
        {
            customFieldKey = _customFieldMapper.CustomFieldMap8;
        }

        if (string.IsNullOrEmpty(customFieldKey))
        {
            customFieldKey = "CUSTOM_8";
        }

        SetString(customFieldKey, customTagField8);
    }

    public void SetCustomTagField9(string? customTagField9)
    {
        var customFieldKey = string.Empty;
        if (_customFieldMapper != null)
        {
            customFieldKey = _customFieldMapper.CustomFieldMap9;
        }

        if (string.IsNullOrEmpty(customFieldKey))
        {
            customFieldKey = "CUSTOM_9";
        }

        SetString(customFieldKey, customTagField9);
    }

    public void SetCustomTagField10(string? customTagField10)
    {
        var customFieldKey = string.Empty;
        if (_customFieldMapper != null)
        {
            customFieldKey = _customFieldMapper.CustomFieldMap10;
        }

        if (string.IsNullOrEmpty(customFieldKey))
        {
            customFieldKey = "CUSTOM_10";
        }

        SetString(customFieldKey, customTagField10);
    }

    public void SetInitialKey(string? initialKey)
    {
        SetString("INITIALKEY", initialKey);
    }

    public void SetAlbumversion(string? albumversion)
    {
        SetString("ALBUMVERSION", albumversion);
    }

    public void SetContentGroupDescription(string? contentGroupDescription)
    {
        SetString("CONTENTGROUPDESCRIPTION", contentGroupDescription);
    }

    public void SetCommercialUrl(string? commercialUrl)
    {
        SetString("COMMERCIALURL", commercialUrl);
    }

    public void SetRadioStationUrl(string? radioStationUrl)
    {
        SetString("RADIOSTATIONURL", radioStationUrl);
    }

    public void SetPublisherUrl(string? publisherUrl)
    {
        SetString("PUBLISHERURL", publisherUrl);
    }

    public void SetInvolvedPeoples(string? involvedPeoples)
    {
        SetString("INVOLVEDPEOPLES", involvedPeoples);
    }

    public void SetMusicianCreditsList(string? musicianCreditsList)
    {
        SetString("MUSICIANCREDITS", musicianCreditsList);
    }

    public void SetOwner(string? owner)
    {
        SetString("FILEOWNER", owner);
    }

    public void SetProducedNotice(string? producedNotice)
    {
        SetString("PRODUCEDNOTICE", producedNotice);
    }

    public void SetCatalogNumber(string? catalogNumber)
    {
        SetString("LABELNO", catalogNumber);
    }

    public void SetMultipleArtists(string? multipleArtists)
    {
        SetString("H2_MULTIPLE_ARTISTS", multipleArtists);
    }

    public void SetOriginalRecordingDate(ImDate originalRecordingDate)
    {
        SetDate("ORIGYEAR", originalRecordingDate);
    }

    public void SetRecordingDate(ImDate recordingDate)
    {
        SetDate("DATE", recordingDate);
    }

    /// <summary>
    /// When the setting is off or there are no settings, the field is written as empty rather than
    /// removed, so the key stays in the list.
    /// </summary>
    public void SetTaggingTime(ImDate taggingTime)
    {
        if (_settings != null && _settings.SaveTaggingTime)
        {
            SetDate("TAGGING_TIME", taggingTime);
        }
        else
        {
            SetString("TAGGING_TIME", string.Empty);
        }
    }

    public void SetReleaseDate(ImDate releaseDate)
    {
        SetDate("RELEASEYEAR", releaseDate);
    }

    public void SetPuid(string? puid)
    {
        SetString("MUSICIP_PUID", puid);
    }

    public void SetMusicBrainzArtistId(string? musicBrainzArtistId)
    {
        SetString("MUSICBRAINZ_ARTISTID", musicBrainzArtistId);
    }

    public void SetMusicBrainzAlbumId(string? musicBrainzAlbumId)
    {
        SetString("MUSICBRAINZ_ALBUMID", musicBrainzAlbumId);
    }

    public void SetMusicBrainzRecordingId(string? musicBrainzRecordingId)
    {
        SetString("MUSICBRAINZ_TRACKID", musicBrainzRecordingId);
    }

    public void SetDiscogsReleaseId(string? id)
    {
        SetString("DISCOGS_RELEASEID", id);
    }

    public void SetDiscogsArtistId(string? id)
    {
        SetString("DISCOGS_ARTISTID", id);
    }

    public void SetCdSubtitle(string? id)
    {
        SetString("CD_SUBTITLE", id);
    }

    public void SetAcoustIdFingerprint(string? acoustIdFingerprint)
    {
        SetString("ACOUSTID_FINGERPRINT", acoustIdFingerprint);
    }

    public void SetAcoustId(string? acoustId)
    {
        SetString("ACOUSTID_ID", acoustId);
    }

    public void SetAccurateRipId(string? accurateRipId)
    {
        SetString("ACCURATERIPDISCID", accurateRipId);
    }

    /// <summary>
    /// Existing pictures are cleared first. A null argument therefore leaves the tag with no
    /// pictures rather than keeping the old ones.
    /// </summary>
    public void SetPictures(List<ImPictureFrame?>? pictures)
    {
        this._pictureList?.Clear();
        if (pictures == null) return;
        foreach (var frame in pictures)
        {
            // Any exception, including one from a null entry, skips just that picture while the
            // rest are still processed.
            try
            {
                // In-memory data takes precedence. Only frames without data fall back to their
                // local file, and frames whose file does not exist are skipped.
                if (frame.Data is { Length: > 0 })
                {
                    var vorbisPicture = new VorbisPicture();
                    vorbisPicture.MapFromImPictureFrame(frame);
                    this._pictureList!.Add(vorbisPicture);
                }
                else
                {
                    if (!File.Exists(frame.LocalFile)) continue;
                    var vorbisPicture = new VorbisPicture();
                    vorbisPicture.LoadPictureFromFile(frame.LocalFile, frame);
                    this._pictureList!.Add(vorbisPicture);
                }
            }
            catch (Exception)
            {
                // Ignore - this can fail - best way is to ignore the pictures and continue.
            }
        }
    }

    /// <summary>
    /// Returns a new snapshot of every field, including those whose Exists is false. The
    /// null-forgiving operators assume keys and contents are set, which the loader ensures for keys
    /// only.
    /// </summary>
    public List<PlainTagFrame?> Frames
    {
        get
        {
            var result = new List<PlainTagFrame?>();
            foreach (var f in _commentFields)
            {
                result.Add(new PlainTagFrame(f.Key!, f.Content!, false));
            }

            return result;
        }
    }
    #endregion
}
