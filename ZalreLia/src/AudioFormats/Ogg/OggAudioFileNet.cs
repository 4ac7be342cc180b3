/*
 * Keeps the Vorbis comment fields of one Ogg file in memory as an ordered list of key and
 * first-value pairs, together with its cover pictures and a list of ratings, and serves every tag
 * property from that list. LoadFromStream fills the list through TagLibSharp. It then derives
 * ratings from the H2_RATING and RATING fields and replaces the library bitrate with an estimate
 * from file size and duration that leaves out the comment packet, which a raw page scan locates.
 * Getters look keys up through the FrameConverter key lists with some fixed fallbacks, and setters
 * change or append entries in the same list. Nothing reaches disk until SaveTag, which first
 * reloads the file, then passes the getter and this instance to
 * ValviDexHelpers.SetTagFieldsFromGetter, then rewrites the whole comment and picture set.
 */
using System.Buffers.Binary;
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.APEv2;
using ZalreLia.TagFormats.ID3v2;
using ZalreLia.TagFormats.M4A;
using ZalreLia.TagFormats.Vorbis;
using TagLib;
using TagLib.Ogg;
using File = TagLib.File;

namespace ZalreLia.AudioFormats.Ogg;

/// <summary>
/// Ogg audio file.
/// </summary>
public class OggAudioFileNet : IAudioFile, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
{
    private static VorbisFrameConverter FrameConverter => VorbisFrameMapper.FrameConverter;

    /// <summary>
    /// Plain IPicture holder, so stored ImPictureFrame values can be handed to the Xiph tag's
    /// Pictures array on save; SaveTag, its only user, never fills Filename.
    /// </summary>
    private class VorbisPictureMapper : IPicture
    {
        public string? MimeType { get; set; }
        public PictureType Type { get; set; }
        public string? Filename { get; set; }
        public string? Description { get; set; }
        public ByteVector? Data { get; set; }
    }

    /// <summary>
    /// One comment field as kept in memory: the key as read from the file or as first set, and only
    /// the first value of that key. Key is fixed after creation, so SetString changes an entry by
    /// replacing Content only.
    /// </summary>
    private class VorbisMetaField
    {
        public string Key { get; init; } = null!;
        public string? Content { get; set; }
    }

    /// <summary>
    /// Both arguments may be null. Without a mapper, the custom fields use their fixed key lists
    /// and CUSTOM_n names. A null settings object is passed as is to the rating and track number
    /// helpers, and it counts as not allowing the read-only override in SaveTag.
    /// </summary>
    public OggAudioFileNet(IIMTagSettings? iimTagSettings, ICustomFieldMapper? customFieldMapper)
    {
        _iimTagSettings = iimTagSettings;
        _customFieldMapper = customFieldMapper;
        _commentFields = [];
        _ratingsList = [];
        InternalPictures = [];
    }

    //readable / writeable
    private IIMTagSettings? _iimTagSettings;
    /// <summary>
    /// Supplies per-slot key names for the ten custom fields; a null or empty name falls back to
    /// the defaults.
    /// </summary>
    private ICustomFieldMapper? _customFieldMapper;
    /// <summary>
    /// The single store that every getter reads and every setter writes; SaveTag writes each entry
    /// of it back to the file.
    /// </summary>
    private readonly List<VorbisMetaField> _commentFields;
    /// <summary>
    /// Built by ConvertRatings during a load and again by SetRating after it writes the H2_RATING
    /// text, so Rating and Ratings show the set values.
    /// </summary>
    private readonly List<Id3V2POPMFrame> _ratingsList;
    /// <summary>
    /// Pictures read from the file or set by SetPictures; SaveTag converts every entry to an
    /// IPicture and writes them all.
    /// </summary>
    private List<ImPictureFrame> InternalPictures { get; set; }

    //readable only
    public string? Version { get; private set; }
    public bool IsVbr { get; private set; }
    public byte Channels { get; private set; }
    /// <summary>
    /// LoadFromStream sets this to true after a load that TagLibSharp does not flag as possibly
    /// corrupt, and Clear sets it back to false.
    /// </summary>
    public bool Exists { get; set; }
    /// <summary>
    /// Set to a fixed 16 on every successful load rather than read from the stream.
    /// </summary>
    public int BitsPerSample { get; private set; }
    public long FileSize { get; private set; }
    /// <summary>
    /// Holds the TagLibSharp bitrate only briefly; at the end of a load RecalculateBitrate replaces
    /// it with an estimate in kilobits per second.
    /// </summary>
    public int Bitrate { get; private set; }
    /// <summary>
    /// Whole seconds, truncated: a 245.9 second track gives 245.
    /// </summary>
    public long Duration { get; private set; }
    public int SampleRate { get; private set; }
    public string? ProfileName { get; private set; }
    /// <summary>
    /// Last write time as a Windows file time, read from the file system before TagLibSharp opens
    /// the file.
    /// </summary>
    public long Filetime { get; private set; }
    public string? Filetype { get; private set; }
    public string Filename { get; private set; } = null!;
    public bool IsValid { get; private set; }

    /// <summary>
    /// Resets the three collections first, so calling it again replaces state instead of adding to
    /// it. For a file flagged possibly corrupt, it sets IsValid and Exists to false and returns at
    /// once. The other properties then keep their earlier values, and the rating and bitrate steps
    /// are skipped.
    /// </summary>
    public void LoadFromStream(Stream? stream, string filename, int offset = 0)
    {
        InternalPictures.Clear();
        _commentFields.Clear();
        _ratingsList.Clear();
        Filetime = System.IO.File.GetLastWriteTime(filename).ToFileTime();
        // FileInfo.Length throws for a missing file, so a bad path fails here before TagLibSharp
        // is involved.
        FileSize = new FileInfo(filename).Length;

        using (var file = File.Create(filename))
        {
            IsValid = !file.PossiblyCorrupt;
            if (file.PossiblyCorrupt)
            {
                Exists = false;
                return;
            }

            // Version stays empty and IsVbr true for every Ogg file; neither is read from the
            // stream.
            Version = string.Empty;
            IsVbr = true;
            Channels = (byte)file.Properties.AudioChannels;

            Exists = true;
            BitsPerSample = 16;
            Bitrate = file.Properties.AudioBitrate;
            Duration = (long)file.Properties.Duration.TotalSeconds;
            SampleRate = file.Properties.AudioSampleRate;
            // ProfileName and Filetype both take the same TagLibSharp description text.
            ProfileName = file.Properties.Description;
            Filename = filename;
            Filetype = file.Properties.Description;

            try
            {
                // Only the Xiph comment is read. Fields and pictures collected before a
                // CorruptFileException stay in the lists, because the catch below swallows that
                // exception.
                var tag = (XiphComment)file.GetTag(TagTypes.Xiph);
                // The tag enumerates field names. For each name only the first value is kept, so a
                // file with two ARTIST values keeps just the first one.
                foreach (var fieldName in tag)
                {
                    if (!string.IsNullOrEmpty(fieldName))
                    {
                        var values = tag.GetField(fieldName);
                        if (values != null)
                        {
                            _commentFields.Add(new VorbisMetaField
                            {
                                Key = fieldName,
                                Content = values.FirstOrDefault()
                            });
                        }
                    }
                }

                // Each picture is copied into an ImPictureFrame, with the picture type passed
                // through its byte value.
                foreach (var pic in tag.Pictures)
                {
                    var picture = new ImPictureFrame
                    {
                        Data = pic.Data.Data,
                        Description = pic.Description,
                        MIMEType = pic.MimeType,
                        PictureType = (ImPictureTypes)(byte)pic.Type
                    };

                    InternalPictures.Add(picture);
                }
            }
            catch (CorruptFileException)
            {
            }
        }

        // Must run after the field list is complete, because ConvertRatings reads H2_RATING and
        // RATING from it.
        ConvertRatings();

        // Runs last because it needs FileSize and Duration from above; it also reopens the file
        // for a raw page scan.
        RecalculateBitrate(filename);
    }


    /// <summary>
    /// Walks the Ogg pages from the start of the file and returns the size of the first packet
    /// whose first segment begins with the byte 0x03, the Vorbis comment header type. Throws
    /// InvalidDataException if a page does not start with OggS, which includes a short read at the
    /// end of the file, or if no such packet turns up before the end.
    /// </summary>
    private static (long Offset, int Size)
        FindVorbisCommentBlockOffsetAndSize(string filePath)
    {
        using var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        using var br = new BinaryReader(fs);

        // Loop through the pages of the file
        while (br.BaseStream.Position < br.BaseStream.Length)
        {
            // Check for Ogg page sync ("OggS")
            string sync = Encoding.ASCII.GetString(br.ReadBytes(4));
            if (sync != "OggS")
            {
                throw new InvalidDataException("Invalid Ogg stream: Missing OggS signature.");
            }

            // Starts at this page's first byte and later moves on by segment lengths only;
            // RecalculateBitrate uses only the Size half of the result.
            long offset = br.BaseStream.Position - 4;

            // Skip to the segment count and read it
            br.BaseStream.Seek(22, SeekOrigin.Current);
            byte segments = br.ReadByte();
            // One lacing value per segment, each 0 to 255, giving the byte length of that
            // segment's data, which follows the table in the same order.
            byte[] segmentTable = br.ReadBytes(segments);

            // The match flag and the running size reset for each page, so a packet is only ever
            // measured within one page.
            bool isVorbisComment = false;
            int blockSize = 0; // Reset block size for each page

            foreach (byte segmentLength in segmentTable)
            {
                // A zero lacing value has no data, so skipping it leaves the stream position
                // correct.
                if (segmentLength == 0) continue; // Skip empty segments

                // Reading every segment in turn keeps the stream aligned, so the next page header
                // starts right after the last segment.
                byte[] segmentData = br.ReadBytes(segmentLength);

                // Check if segment starts with Vorbis Comment identifier (0x03)
                if (!isVorbisComment && segmentData.Length > 0 && segmentData[0] == 0x03)
                {
                    isVorbisComment = true;
                }

                if (isVorbisComment)
                {
                    blockSize += segmentLength;

                    // If segment size < 255, this is the last segment of the block
                    if (segmentLength < 255)
                    {
                        // Return the offset to the start of the first matching packet and the block size
                        return (offset, blockSize);
                    }
                }

                // Track the offset of the current segment
                offset += segmentLength;
            }
        }

        throw new InvalidDataException("Vorbis comment block not found.");
    }

    /// <summary>
    /// Estimates the audio bitrate as file bits over duration, leaving out the comment packet less
    /// 8 bytes. Bits per millisecond equal kilobits per second. A 4,000,000 byte file with a 1,008
    /// byte packet (1,000 after the subtraction) and a Duration of 200 s gives (4,000,000 - 1,000)
    /// * 8 / 200,000 = 159.96, stored as 159.
    /// </summary>
    private void RecalculateBitrate(string filename)
    {
        //find the length of the comment block

        double commentBlockLength;
        try
        {
            commentBlockLength = FindVorbisCommentBlockOffsetAndSize(filename).Size;
            commentBlockLength -= 8;
        }
        catch (Exception)
        {
            // Any failure of the scan, such as no comment packet or no OggS pages, counts as a
            // zero-length block, and the estimate then covers the whole file.
            commentBlockLength = 0;
        }

        var bitrate = (double)Bitrate;

        var totalMilliseconds = Duration * 1000;
        // A zero Duration, for example a clip shorter than one second after truncation, keeps the
        // TagLibSharp bitrate unchanged.
        if (totalMilliseconds > 0)
        {
            bitrate = ((FileSize - commentBlockLength) * 8) / totalMilliseconds;
        }

        // The cast drops the fraction instead of rounding.
        Bitrate = (int)bitrate;
    }

    public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
    {
    }

    /// <summary>
    /// Empties the in-memory fields and pictures and marks the object as not loaded; the file on
    /// disk is not touched.
    /// </summary>
    public void Clear()
    {
        Exists = false;
        _commentFields.Clear();
        InternalPictures.Clear();
    }

    /// <summary>
    /// Saves in one pass: read-only check, reload from disk, apply the getter, then clear and
    /// rewrite the Xiph comment and pictures. Setter changes made on this instance before the call
    /// are replaced by the reload. What gets written is the reloaded field list as changed through
    /// SetTagFieldsFromGetter.
    /// </summary>
    public void SaveTag(string filename, ITagPropertyGetter getter)
    {
        var isReadOnly = ValviDexHelpers.FileIsReadOnly(filename);
        var readOnlyRemoved = false;
        if (isReadOnly)
        {
            // The attribute is removed only when settings exist and allow it. In any other case a
            // read-only file makes the save throw IOException before TagLibSharp opens the file.
            if (_iimTagSettings is { OverrideReadOnlyAttributeOnSave: true })
            {
                readOnlyRemoved = ValviDexHelpers.RemoveReadOnlyAttribute(filename);
            }

            if (!readOnlyRemoved)
            {
                throw new IOException("File is read only");
            }
        }

        // Reloading first means every field already in the file is written back unless the step
        // below changes it.
        LoadFromStream(null, filename);

        using (var file = File.Create(filename))
        {
            // Clearing the file's tags before writing leaves only what is set below, so keys
            // dropped from _commentFields disappear from the file.
            file.Tag.Clear();
            var tag = (XiphComment)file.GetTag(TagTypes.Xiph);
            // Must come after the reload, which would otherwise discard its changes, and before
            // the loop that writes the field list.
            ValviDexHelpers.SetTagFieldsFromGetter(getter, this);

            foreach (var field in _commentFields)
            {
                tag.SetField(field.Key, field.Content);
            }


            // An empty picture list writes an empty array, so saving without pictures removes any
            // cover art from the file.
            if (InternalPictures.Count > 0)
            {
                var newPictures = new List<VorbisPictureMapper>();
                foreach (var picture in InternalPictures)
                {
                    var mappedPicture = new VorbisPictureMapper
                    {
                        Data = picture.Data,
                        Description = picture.Description,
                        MimeType = picture.MIMEType,
                        Type = (PictureType)(byte)picture.PictureType
                    };
                    newPictures.Add(mappedPicture);
                }

                tag.Pictures = newPictures.ToArray<IPicture>();
            }
            else
            {
                tag.Pictures = [];
            }

            file.Save();
        }
    }

    /// <summary>
    /// Strips every tag type TagLibSharp knows from the file and saves it. It works on the file
    /// directly and leaves any loaded instance unchanged.
    /// </summary>
    public static void RemoveAllTags(string filename)
    {
        using var tagFile = File.Create(filename);
        tagFile.RemoveTags(TagTypes.AllTags);
        tagFile.Save();
    }

    #region Extras

    /// <summary>
    /// Raw access by key, matched case-insensitively; an absent key gives an empty string.
    /// </summary>
    public string? GetNamedTag(string key)
    {
        return GetTextContent(key);
    }

    /// <summary>
    /// Changes the first entry whose key matches case-insensitively, or appends a new one; the file
    /// changes only on SaveTag.
    /// </summary>
    public void SetNamedTag(string key, string value)
    {
        SetString(key, value);
    }

    /// <summary>
    /// Maps a 0 to 100 rating onto the 0 to 255 scale in steps of ten, each about 25.5 apart. For
    /// example, 45 falls in the under-50 band and gives 102, and 100 and above give 255.
    /// </summary>
    private static byte GetClosestRating(byte rating)
    {
        switch (rating)
        {
            case < 10:
                return 0;
            case < 20:
                return 25;
            case < 30:
                return 51;
            case < 40:
                return 76;
            case < 50:
                return 102;
            case < 60:
                return 127;
            case < 70:
                return 153;
            case < 80:
                return 178;
            case < 90:
                return 204;
            case < 100:
                return 229;
            default:
                return 255;
        }
    }

    #endregion

    /// <summary>
    /// Builds _ratingsList anew from two sources, adding entries from both when both are present: the
    /// H2_RATING list written by SetRating and a plain RATING value.
    /// </summary>
    private void ConvertRatings()
    {
        _ratingsList.Clear();
        var ratingContent = GetTextContent("H2_RATING");
        if (!string.IsNullOrEmpty(ratingContent))
        {
            // H2_RATING holds entries separated by ';', each either 'email=rating' or a bare
            // rating. For example, 'x=128;=255' gives two ratings: 128 for 'x' and 255 with an
            // empty email.
            var splittedContent = ratingContent.Split(';').ToList();
            foreach (var entry in splittedContent)
            {
                var separatorIndex = entry.IndexOf('=');
                if (separatorIndex == -1)
                {
                    // A piece that does not parse, including an empty piece after a trailing ';',
                    // gives a rating of 0. Parsed values are cast to byte, so 300 becomes 44.
                    int.TryParse(entry, out var rating);
                    var popm = new Id3V2POPMFrame("POPM")
                    {
                        EMail = string.Empty,
                        Rating = (byte)rating
                    };
                    _ratingsList.Add(popm);
                }
                else
                {
                    // Everything before the first '=' is the email, so a second '=' ends up in the
                    // rating part, which then fails to parse and gives 0.
                    var email = entry[..separatorIndex];
                    int.TryParse(entry[(separatorIndex + 1)..], out var rating);
                    var popm = new Id3V2POPMFrame("POPM")
                    {
                        EMail = email,
                        Rating = (byte)rating
                    };
                    _ratingsList.Add(popm);
                }
            }
        }

        // The RATING key is matched with the current culture, unlike the invariant matching used
        // by the other lookups.
        var ratingField = _commentFields.FirstOrDefault(x =>
            x.Key.Equals("RATING", StringComparison.CurrentCultureIgnoreCase));

        if (ratingField != null)
        {
            // RATING is read on a 0 to 100 scale and mapped through GetClosestRating. Text that
            // does not parse yields 0, passes the check and adds a zero rating; only a negative
            // number is skipped. Values above 255 wrap in the byte cast first, so 300 becomes 44
            // and then 102.
            int.TryParse(ratingField.Content, out int rating);
            if (rating >= 0)
            {
                var popm = new Id3V2POPMFrame("POPM")
                {
                    EMail = string.Empty,
                    Rating = GetClosestRating((byte)rating)
                };
                _ratingsList.Add(popm);
            }
        }
    }

    /// <summary>
    /// Case-insensitive lookup of one key; the first matching entry wins, and a missing key gives
    /// an empty string.
    /// </summary>
    private string GetTextContent(string key)
    {
        var content =
            _commentFields.FirstOrDefault(i => i.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));

        return content == null ? string.Empty : content.Content!;
    }

    /// <summary>
    /// Tries each key of a FrameConverter list in order with an exact, case-sensitive match. It
    /// returns the first entry found even if its value is empty, so later keys are not consulted
    /// once an earlier one exists.
    /// </summary>
    private string GetContent(IEnumerable<string> list)
    {
        foreach (var key in list)
        {
            var content = _commentFields.FirstOrDefault(i => i.Key == key);
            if (content != null)
            {
                return content.Content!;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns -1 for both parts when no key has content; otherwise ImTrackNumber.Populate parses
    /// the text.
    /// </summary>
    private ImTrackNumber GetTrackContent(IEnumerable<string> list)
    {
        var result = new ImTrackNumber
        {
            Current = -1,
            Total = -1
        };
        var content = GetContent(list);
        if (string.IsNullOrEmpty(content))
        {
            return result;
        }

        result.Populate(content);
        return result;
    }

    /// <summary>
    /// Returns -1 when the key is absent and 0 when the content does not parse as an integer.
    /// </summary>
    private int GetValue(IEnumerable<string> list)
    {
        var content = GetContent(list);
        if (string.IsNullOrEmpty(content))
        {
            return -1;
        }

        int.TryParse(content, out var i);
        return i;
    }

    /// <summary>
    /// The mapped key, matched case-insensitively, takes priority; the fixed list is used only when
    /// that key is missing or empty.
    /// </summary>
    private string GetCustomFrame(IEnumerable<string> list, string custKey)
    {
        var nonOfficial = GetTextContent(custKey);
        if (string.IsNullOrEmpty(nonOfficial))
        {
            nonOfficial = GetContent(list);
        }

        return nonOfficial;
    }

    /// <summary>
    /// Absent content gives default(ImDate) without calling Populate.
    /// </summary>
    private ImDate GetImDate(IEnumerable<string> list)
    {
        var content = GetContent(list);
        if (string.IsNullOrEmpty(content))
        {
            return default;
        }

        var result = default(ImDate);
        result.Populate(content);
        return result;
    }


    /// <summary>
    /// Each text property below is recomputed from _commentFields on every read through GetContent
    /// on its FrameConverter key list, and gives an empty string when none of the keys is present.
    /// </summary>
    public string Artist => GetContent(FrameConverter.ArtistList);

    public string Title => GetContent(FrameConverter.TitleList);

    public string Album => GetContent(FrameConverter.AlbumList);

    public string Comment => GetContent(FrameConverter.CommentList);

    public string Genre => GetContent(FrameConverter.GenreList);

    public string ISRC => GetContent(FrameConverter.IsrcList);

    public string Lyrics => GetContent(FrameConverter.LyricsList);

    public string Subtitle => GetContent(FrameConverter.SubtitleList);

    public string AlbumArtist => GetContent(FrameConverter.AlbumArtistList);

    public string Remix => GetContent(FrameConverter.RemixList);

    public string ArtistSortOrder => GetContent(FrameConverter.ArtistSortOrderList);

    public string AlbumSortOrder => GetContent(FrameConverter.AlbumSortOrderList);

    public string TitleSortOrder => GetContent(FrameConverter.TitleSortOrderList);

    public string BandOrchestra => GetContent(FrameConverter.BandOrchestraList);

    public string Biography => GetContent(FrameConverter.BiographyList);

    public string Bpm => GetContent(FrameConverter.BpmList);


    public string Composer => GetContent(FrameConverter.ComposerList);

    public string Conductor => GetContent(FrameConverter.ConductorList);

    public string Copyright => GetContent(FrameConverter.CopyrightList);


    public string EncodedBy => GetContent(FrameConverter.EncodedByList);

    public string Lyricist => GetContent(FrameConverter.LyricistList);

    public string Mood => GetContent(FrameConverter.MoodList);

    public string OriginalFilename => GetContent(FrameConverter.OriginalFilenameList);

    public string Preference => GetContent(FrameConverter.PreferenceList);

    public string Publisher => GetContent(FrameConverter.PublisherList);

    public string Situation => GetContent(FrameConverter.SituationList);

    public string Studio => GetContent(FrameConverter.StudioList);

    public string Tempo => GetContent(FrameConverter.TempoList);

    public string OriginalTitle => GetContent(FrameConverter.OriginalTitleList);

    public string OriginalArtist => GetContent(FrameConverter.OriginalArtistList);

    public string ArtistUrl => GetContent(FrameConverter.ArtistUrlList);

    public string AudioFileUrl => GetContent(FrameConverter.AudioFileUrlList);

    public string OriginalLyricist => GetContent(FrameConverter.OriginalLyricistList);

    public string Language => GetContent(FrameConverter.LanguageList);

    public string PartOfSeries => GetContent(FrameConverter.PartOfSeriesList);

    public string Subtracks => GetContent(FrameConverter.SubtracksList);

    /// <summary>
    /// Uses the current part of the track list first. A value of 0 or below falls back to
    /// TRACKNUMBER read as a whole number, so a fallback value of '3/12' gives -1 because
    /// int.TryParse rejects it.
    /// </summary>
    public int CurrentTrack
    {
        get
        {
            var result = GetTrackContent(FrameConverter.TrackNumberList).Current;
            if (result <= 0)
            {
                var alternative = GetTextContent("TRACKNUMBER");
                if (int.TryParse(alternative, out result))
                {
                    return result;
                }

                return -1;
            }

            return result;
        }
    }

    /// <summary>
    /// Same pattern as CurrentTrack, using the total part and TRACKTOTAL as fallback.
    /// </summary>
    public int TotalTracks
    {
        get
        {
            var result = GetTrackContent(FrameConverter.TrackNumberList).Total;
            if (result <= 0)
            {
                var alternative = GetTextContent("TRACKTOTAL");
                if (int.TryParse(alternative, out result))
                {
                    return result;
                }

                return -1;
            }

            return result;
        }
    }

    /// <summary>
    /// Same pattern for the disc number, with CDNUMBER as the fallback key.
    /// </summary>
    public int CurrentCd
    {
        get
        {
            var result = GetTrackContent(FrameConverter.CdList).Current;
            if (result <= 0)
            {
                var alternative = GetTextContent("CDNUMBER");
                if (int.TryParse(alternative, out result))
                {
                    return result;
                }

                return -1;
            }

            return result;
        }
    }

    /// <summary>
    /// Falls back through DISCTOTAL, CDCOUNT and TOTALDISCS in that order. The first one that
    /// parses wins, even when it parses to 0.
    /// </summary>
    public int TotalCds
    {
        get
        {
            var result = GetTrackContent(FrameConverter.CdList).Total;
            if (result <= 0)
            {
                var alternative = GetTextContent("DISCTOTAL");
                if (int.TryParse(alternative, out result))
                {
                    return result;
                }

                alternative = GetTextContent("CDCOUNT");
                if (int.TryParse(alternative, out result))
                {
                    return result;
                }

                alternative = GetTextContent("TOTALDISCS");
                if (int.TryParse(alternative, out result))
                {
                    return result;
                }

                return -1;
            }

            return result;
        }
    }

    /// <summary>
    /// Reduces the loaded ratings to one value through ValviDexHelpers, using the current settings.
    /// </summary>
    public int Rating => ValviDexHelpers.GetRatingFromList(_iimTagSettings, _ratingsList);

    /// <summary>
    /// Exposes the internal list itself, not a copy.
    /// </summary>
    public IEnumerable<IId3V2POPMFrame> Ratings => _ratingsList;

    /// <summary>
    /// Follows GetValue: -1 when absent, 0 when the text does not parse.
    /// </summary>
    public int Obscure => GetValue(FrameConverter.ObscureList);

    public string AlbumSubtitle => GetContent(FrameConverter.AlbumSubtitleList);

    public string Media => GetContent(FrameConverter.MediaList);

    public string SoftwareSettings => GetContent(FrameConverter.SoftwareSettingsList);

    public string AlbumArtistSortOrder => GetContent(FrameConverter.AlbumArtistSortOrderList);

    /// <summary>
    /// With a mapper, the mapped key is tried before the fixed list; without one, only the list is
    /// used. The same rule holds for all ten custom slots.
    /// </summary>
    public string CustomTagField1 =>
        _customFieldMapper != null
            ? GetCustomFrame(FrameConverter.Custom1List, _customFieldMapper.CustomFieldMap1)
            : GetContent(FrameConverter.Custom1List);

    public string CustomTagField2 =>
        _customFieldMapper != null
            ? GetCustomFrame(FrameConverter.Custom2List, _customFieldMapper.CustomFieldMap2)
            : GetContent(FrameConverter.Custom2List);

    public string CustomTagField3 =>
        _customFieldMapper != null
            ? GetCustomFrame(FrameConverter.Custom3List, _customFieldMapper.CustomFieldMap3)
            : GetContent(FrameConverter.Custom3List);

    public string CustomTagField4 =>
        _customFieldMapper != null
            ? GetCustomFrame(FrameConverter.Custom4List, _customFieldMapper.CustomFieldMap4)
            : GetContent(FrameConverter.Custom4List);

    public string CustomTagField5 =>
        _customFieldMapper != null
            ? GetCustomFrame(FrameConverter.Custom5List, _customFieldMapper.CustomFieldMap5)
            : GetContent(FrameConverter.Custom5List);

    public string CustomTagField6 =>
        _customFieldMapper != null
            ? GetCustomFrame(FrameConverter.Custom6List, _customFieldMapper.CustomFieldMap6)
            : GetContent(FrameConverter.Custom6List);

    public string CustomTagField7 =>
        _customFieldMapper != null
            ? GetCustomFrame(FrameConverter.Custom7List, _customFieldMapper.CustomFieldMap7)
            : GetContent(FrameConverter.Custom7List);

    public string CustomTagField8 =>
        _customFieldMapper != null
            ? GetCustomFrame(FrameConverter.Custom8List, _customFieldMapper.CustomFieldMap8)
            : GetContent(FrameConverter.Custom8List);

    public string CustomTagField9 =>
        _customFieldMapper != null
            ? GetCustomFrame(FrameConverter.Custom9List, _customFieldMapper.CustomFieldMap9)
            : GetContent(FrameConverter.Custom9List);

    public string CustomTagField10 =>
        _customFieldMapper != null
            ? GetCustomFrame(FrameConverter.Custom10List, _customFieldMapper.CustomFieldMap10)
            : GetContent(FrameConverter.Custom10List);

    public string InitialKey => GetContent(FrameConverter.InitialKeyList);

    public string Albumversion => GetContent(FrameConverter.AlbumVersionList);

    public string ContentGroupDescription => GetContent(FrameConverter.ContentGroupDescriptionList);

    public string CommercialUrl => GetContent(FrameConverter.CommercialUrlList);

    public string RadioStationUrl => GetContent(FrameConverter.RadioStationUrlList);

    public string PublisherUrl => GetContent(FrameConverter.PublisherUrlList);

    public string InvolvedPeoples => GetContent(FrameConverter.InvolvedPeoplesList);

    public string MusicianCreditsList => GetContent(FrameConverter.MusicianCreditsList);

    public string Owner => GetContent(FrameConverter.OwnerList);

    public string ProducedNotice => GetContent(FrameConverter.ProducedNoticeList);

    public string CatalogNumber => GetContent(FrameConverter.CatalogNumberList);

    public string MultipleArtists => GetContent(FrameConverter.MultipleArtistList);

    public string Puid => GetContent(FrameConverter.PuidList);

    public string MusicBrainzArtistId => GetContent(FrameConverter.MbArtistIdList);

    public string MusicBrainzAlbumId => GetContent(FrameConverter.MbAlbumIdList);

    public string MusicBrainzRecordingId => GetContent(FrameConverter.MbRecordingIdList);

    public string DiscogsReleaseId => GetContent(FrameConverter.DiscogsReleaseIdList);

    public string DiscogsArtistId => GetContent(FrameConverter.DiscogsArtistIdList);

    public string CdSubtitle => GetContent(FrameConverter.CdSubtiteList);

    public string AcoustIdFingerprint => GetContent(FrameConverter.AcoustIdFingerprintList);

    public string AcoustId => GetContent(FrameConverter.AcoustIdList);

    public string AccurateRipId => GetContent(FrameConverter.AccurateRipIdList);

    /// <summary>
    /// Parsed with the invariant culture, so '21.50' reads the same on every system; absent or
    /// unparseable text gives 0.
    /// </summary>
    public float Temperature
    {
        get
        {
            var content = GetContent(FrameConverter.TemperatureList);
            if (float.TryParse(content, System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out var d))
            {
                return d;
            }

            return 0f;
        }
    }

    /// <summary>
    /// The int from GetValue is cast to byte before the enum, so an absent key (-1) becomes 255 and
    /// unparseable text becomes 0. Quality below follows the same path.
    /// </summary>
    public ReleaseTypes ReleaseType => (ReleaseTypes)(byte)GetValue(FrameConverter.ReleaseTypeList);

    public TrackQuality Quality => (TrackQuality)(byte)GetValue(FrameConverter.QualityList);

    /// <summary>
    /// Returns a new list on each read, but it holds the same ImPictureFrame objects, so changing
    /// one of them changes the stored picture.
    /// </summary>
    public List<ImPictureFrame> Pictures
    {
        get
        {
            var list = new List<ImPictureFrame>();
            foreach (var pic in InternalPictures)
            {
                list.Add(pic);
            }

            return list;
        }
    }

    /// <summary>
    /// The date properties use GetImDate, so an absent key gives default(ImDate).
    /// </summary>
    public ImDate OriginalRecordingDate => GetImDate(FrameConverter.OriginalRecordingDateList);

    public ImDate RecordingDate => GetImDate(FrameConverter.RecordingDateList);

    public ImDate TaggingTime => GetImDate(FrameConverter.TaggingTimeList);

    public ImDate ReleaseDate => GetImDate(FrameConverter.ReleaseDateList);

    #region Writing

    /// <summary>
    /// Updates the first entry whose key matches case-insensitively, keeping that entry's original
    /// key spelling, or else appends a new entry, so this method never creates a second entry for a
    /// key. Empty text is stored as an entry, not removed.
    /// </summary>
    private void SetString(string key, string content)
    {
        var existingEntry =
            _commentFields.FirstOrDefault(k => k.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
        if (existingEntry != null)
        {
            existingEntry.Content = content;
            return;
        }

        existingEntry = new VorbisMetaField
        {
            Key = key,
            Content = content
        };
        _commentFields.Add(existingEntry);
    }

    /// <summary>
    /// int.ToString uses the current culture's formatting.
    /// </summary>
    private void SetInteger(string key, int content)
    {
        SetString(key, content.ToString());
    }

    /// <summary>
    /// Every date setter goes through here, so all dates share the string format of
    /// ValviDexHelpers.GetDateTimeStringForSave.
    /// </summary>
    private void SetDate(string key, ImDate date)
    {
        SetString(key, ValviDexHelpers.GetDateTimeStringForSave(date));
    }

    public void SetArtist(string artist)
    {
        SetString("ARTIST", artist);
    }

    public void SetTitle(string title)
    {
        SetString("TITLE", title);
    }

    public void SetAlbum(string album)
    {
        SetString("ALBUM", album);
    }

    public void SetComment(string comment)
    {
        SetString("COMMENT", comment);
    }

    public void SetGenre(string genre)
    {
        SetString("GENRE", genre);
    }

    public void SetIsrc(string isrc)
    {
        SetString("ISRC", isrc);
    }

    public void SetLyrics(string lyrics)
    {
        SetString("LYRICS", lyrics);
    }

    public void SetSubtitle(string subtitle)
    {
        SetString("SUBTITLE", subtitle);
    }

    /// <summary>
    /// Writes the same value under both keys, so either spelling holds it after saving.
    /// </summary>
    public void SetAlbumArtist(string albumArtist)
    {
        SetString("ALBUM ARTIST", albumArtist);
        SetString("ALBUMARTIST", albumArtist);
    }

    /// <summary>
    /// Writes the same value under both remix keys.
    /// </summary>
    public void SetRemix(string remix)
    {
        SetString("REMIXEDBY", remix);
        SetString("INTERPRETED, REMIXED, OR OTHERWISE MODIFIED BY", remix);
    }

    public void SetArtistSortOrder(string artistSortOrder)
    {
        SetString("ARTISTSORT", artistSortOrder);
    }

    public void SetAlbumSortOrder(string albumSortOrder)
    {
        SetString("ALBUMSORTORDER", albumSortOrder);
    }

    public void SetTitleSortOrder(string titleSortOrder)
    {
        SetString("TITLESORTORDER", titleSortOrder);
    }

    public void SetBandOrchestra(string bandOrchestra)
    {
        SetString("ENSEMBLE", bandOrchestra);
    }

    public void SetBiography(string biography)
    {
        SetString("BIOGRAPHY", biography);
    }

    public void SetBpm(string bpm)
    {
        SetString("BPM", bpm);
    }

    public void SetComposer(string composer)
    {
        SetString("COMPOSER", composer);
    }

    public void SetConductor(string conductor)
    {
        SetString("CONDUCTOR", conductor);
    }

    public void SetCopyright(string copyright)
    {
        SetString("COPYRIGHT", copyright);
    }

    public void SetEncodedBy(string encodedBy)
    {
        SetString("ENCODED-BY", encodedBy);
    }

    public void SetLyricist(string lyricist)
    {
        SetString("LYRICIST", lyricist);
    }

    public void SetMood(string mood)
    {
        SetString("MOOD", mood);
    }

    public void SetOriginalFilename(string originalFilename)
    {
        SetString("ORIGINALFILENAME", originalFilename);
    }

    public void SetPreference(string preference)
    {
        SetString("PREFERENCE", preference);
    }

    public void SetPublisher(string publisher)
    {
        SetString("PUBLISHER", publisher);
    }

    public void SetSituation(string situation)
    {
        SetString("SITUATION", situation);
    }

    public void SetStudio(string studio)
    {
        SetString("LOCATION", studio);
    }

    public void SetTempo(string tempo)
    {
        SetString("TEMPO", tempo);
    }

    public void SetOriginalTitle(string originalTitle)
    {
        SetString("ORIGINALTITLE", originalTitle);
    }

    public void SetOriginalArtist(string originalArtist)
    {
        SetString("ORIGINALARTIST", originalArtist);
    }

    public void SetArtistUrl(string artistUrl)
    {
        SetString("AUTHORURL", artistUrl);
    }

    public void SetAudioFileUrl(string audioFileUrl)
    {
        SetString("AUDIOFILEURL", audioFileUrl);
    }

    public void SetOriginalLyricist(string originalLyricist)
    {
        SetString("ORIGINALLYRICIST", originalLyricist);
    }

    public void SetLanguage(string language)
    {
        SetString("LANGUAGE", language);
    }

    public void SetPartOfSeries(string partOfSeries)
    {
        SetString("PART_OF_SERIES", partOfSeries);
    }

    public void SetSubtracks(string subtracks)
    {
        SetString("H2_SUBTRACKS", subtracks);
    }

    /// <summary>
    /// The text form, with or without a total, comes from ImTrackNumber.ContentAsString using the
    /// settings.
    /// </summary>
    public void SetTrack(ImTrackNumber track)
    {
        SetString("TRACKNUMBER", track.ContentAsString(_iimTagSettings));
    }

    /// <summary>
    /// A total of 0 or more is also written under DISCTOTAL and TOTALDISCS. A negative total
    /// removes both keys, so no earlier total remains next to the new disc number.
    /// </summary>
    public void SetCd(ImTrackNumber cd)
    {
        SetString("DISCNUMBER", cd.ContentAsString(_iimTagSettings));
        if (cd.Total >= 0)
        {
            SetInteger("DISCTOTAL", cd.Total);
            SetInteger("TOTALDISCS", cd.Total);
        }
        else
        {
            var contentToRemove = _commentFields.FirstOrDefault(k =>
                k.Key.Equals("DISCTOTAL", StringComparison.InvariantCultureIgnoreCase));
            if (contentToRemove != null)
            {
                _commentFields.Remove(contentToRemove);
            }

            contentToRemove = _commentFields.FirstOrDefault(k =>
                k.Key.Equals("TOTALDISCS", StringComparison.InvariantCultureIgnoreCase));
            if (contentToRemove != null)
            {
                _commentFields.Remove(contentToRemove);
            }
        }
    }

    /// <summary>
    /// Serialises ratings into the H2_RATING form that ConvertRatings parses, for example
    /// 'x=128;=255'. An empty sequence stores an empty string under the key.
    /// </summary>
    public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
    {
        var sb = new StringBuilder();
        foreach (var popm in ratings)
        {
            sb.Append($"{popm.EMail}={popm.Rating}");
            sb.Append(";");
        }

        // Only the index equal to the last position can match, so at most the final ';' is
        // removed.
        for (var i = 0; i < sb.Length; i++)
        {
            if (sb.ToString(i, 1) == ";" && i == sb.Length - 1)
            {
                //remove last ;
                sb.Remove(i, 1);
            }
        }

        SetString("H2_RATING", sb.ToString());
        ConvertRatings();
    }

    public void SetObscure(int obscure)
    {
        SetInteger("OBSCURE", obscure);
    }

    /// <summary>
    /// Always two decimals with the invariant culture, so 21.5 is stored as '21.50' and reads back
    /// through Temperature unchanged.
    /// </summary>
    public void SetTemperature(float temperature)
    {
        SetString("TEMPERATURE",
            temperature.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Stores the numeric enum value, which ReleaseType reads back through GetValue.
    /// </summary>
    public void SetReleaseType(ReleaseTypes releaseType)
    {
        SetInteger("RELEASE_TYPE", (int)releaseType);
    }

    public void SetQuality(TrackQuality quality)
    {
        SetInteger("QUALITY", (int)quality);
    }

    public void SetAlbumSubtitle(string albumSubtitle)
    {
        SetString("ALBUMSUBTITLE", albumSubtitle);
    }

    public void SetMedia(string media)
    {
        SetString("SOURCEMEDIA", media);
    }

    public void SetSoftwareSettings(string softwareSettings)
    {
        SetString("ENCODING", softwareSettings);
    }

    public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
    {
        SetString("ALBUMARTISTSORT", albumArtistSortOrder);
    }

    /// <summary>
    /// Writes under the mapped key when the mapper gives a non-empty name, otherwise under
    /// CUSTOM_1; the other nine slots follow the same rule with their own number.
    /// </summary>
    public void SetCustomTagField1(string customTagField1)
    {
        var mappedType = string.Empty;
        if (_customFieldMapper != null)
        {
            mappedType = _customFieldMapper.CustomFieldMap1;
        }

        if (string.IsNullOrEmpty(mappedType))
        {
            mappedType = "CUSTOM_1";
        }

        SetString(mappedType, customTagField1);
    }

    public void SetCustomTagField2(string customTagField2)
    {
        var mappedType = string.Empty;
        if (_customFieldMapper != null)
        {
            mappedType = _customFieldMapper.CustomFieldMap2;
        }

        if (string.IsNullOrEmpty(mappedType))
        {
            mappedType = "CUSTOM_2";
        }

        SetString(mappedType, customTagField2);
    }

    public void SetCustomTagField3(string customTagField3)
    {
        var mappedType = string.Empty;
        if (_customFieldMapper != null)
        {
            mappedType = _customFieldMapper.CustomFieldMap3;
        }

        if (string.IsNullOrEmpty(mappedType))
        {
            mappedType = "CUSTOM_3";
        }

        SetString(mappedType, customTagField3);
    }

    public void SetCustomTagField4(string customTagField4)
    {
        var mappedType = string.Empty;
        if (_customFieldMapper != null)
        {
            mappedType = _customFieldMapper.CustomFieldMap4;
        }

        if (string.IsNullOrEmpty(mappedType))
        {
            mappedType = "CUSTOM_4";
        }

        SetString(mappedType, customTagField4);
    }

    public void SetCustomTagField5(string customTagField5)
    {
        var mappedType = string.Empty;
        if (_customFieldMapper != null)
        {
            mappedType = _customFieldMapper.CustomFieldMap5;
        }

        if (string.IsNullOrEmpty(mappedType))
        {
            mappedType = "CUSTOM_5";
        }

        SetString(mappedType, customTagField5);
    }

    public void SetCustomTagField6(string customTagField6)
    {
        var mappedType = string.Empty;
        if (_customFieldMapper != null)
        {
            mappedType = _customFieldMapper.CustomFieldMap6;
        }

        if (string.IsNullOrEmpty(mappedType))
        {
            mappedType = "CUSTOM_6";
        }

        SetString(mappedType, customTagField6);
    }

    public void SetCustomTagField7(string customTagField7)
    {
        var mappedType = string.Empty;
        if (_customFieldMapper != null)
        {
            mappedType = _customFieldMapper.CustomFieldMap7;
        }

        if (string.IsNullOrEmpty(mappedType))
        {
            mappedType = "CUSTOM_7";
        }

        SetString(mappedType, customTagField7);
    }

    public void SetCustomTagField8(string customTagField8)
    {
        var mappedType = string.Empty;
        if (_customFieldMapper != null)
        {
            mappedType = _customFieldMapper.CustomFieldMap8;
        }

        if (string.IsNullOrEmpty(mappedType))
        {
            mappedType = "CUSTOM_8";
        }

        SetString(mappedType, customTagField8);
    }

    public void SetCustomTagField9(string customTagField9)
    {
        var mappedType = string.Empty;
        if (_customFieldMapper != null)
        {
            mappedType = _customFieldMapper.CustomFieldMap9;
        }

        if (string.IsNullOrEmpty(mappedType))
        {
            mappedType = "CUSTOM_9";
        }

        SetString(mappedType, customTagField9);
    }

    public void SetCustomTagField10(string customTagField10)
    {
        var mappedType = string.Empty;
        if (_customFieldMapper != null)
        {
            mappedType = _customFieldMapper.CustomFieldMap10;
        }

        if (string.IsNullOrEmpty(mappedType))
        {
            mappedType = "CUSTOM_10";
        }

        SetString(mappedType, customTagField10);
    }

    public void SetInitialKey(string initialKey)
    {
        SetString("INITIALKEY", initialKey);
    }

    public void SetAlbumversion(string albumversion)
    {
        SetString("ALBUMVERSION", albumversion);
    }

    public void SetContentGroupDescription(string contentGroupDescription)
    {
        SetString("CONTENTGROUPDESCRIPTION", contentGroupDescription);
    }

    public void SetCommercialUrl(string commercialUrl)
    {
        SetString("COMMERCIALURL", commercialUrl);
    }

    public void SetRadioStationUrl(string radioStationUrl)
    {
        SetString("RADIOSTATIONURL", radioStationUrl);
    }

    public void SetPublisherUrl(string publisherUrl)
    {
        SetString("PUBLISHERURL", publisherUrl);
    }

    public void SetInvolvedPeoples(string involvedPeoples)
    {
        SetString("INVOLVEDPEOPLES", involvedPeoples);
    }

    public void SetMusicianCreditsList(string musicianCreditsList)
    {
        SetString("MUSICIANCREDITS", musicianCreditsList);
    }

    public void SetOwner(string owner)
    {
        SetString("FILEOWNER", owner);
    }

    public void SetProducedNotice(string producedNotice)
    {
        SetString("PRODUCEDNOTICE", producedNotice);
    }

    public void SetCatalogNumber(string catalogNumber)
    {
        SetString("LABELNO", catalogNumber);
    }

    public void SetMultipleArtists(string multipleArtists)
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

    public void SetTaggingTime(ImDate taggingTime)
    {
        if (_iimTagSettings is { SaveTaggingTime: true })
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

    public void SetPuid(string puid)
    {
        SetString("MUSICIP_PUID", puid);
    }

    public void SetMusicBrainzArtistId(string musicBrainzArtistId)
    {
        SetString("MUSICBRAINZ_ARTISTID", musicBrainzArtistId);
    }

    public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
    {
        SetString("MUSICBRAINZ_ALBUMID", musicBrainzAlbumId);
    }

    public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
    {
        SetString("MUSICBRAINZ_TRACKID", musicBrainzRecordingId);
    }

    public void SetDiscogsReleaseId(string id)
    {
        SetString("DISCOGS_RELEASEID", id);
    }

    public void SetDiscogsArtistId(string id)
    {
        SetString("DISCOGS_ARTISTID", id);
    }

    public void SetCdSubtitle(string id)
    {
        SetString("CD_SUBTITLE", id);
    }

    public void SetAcoustIdFingerprint(string acoustIdFingerprint)
    {
        SetString("ACOUSTID_FINGERPRINT", acoustIdFingerprint);
    }

    public void SetAcoustId(string acoustId)
    {
        SetString("ACOUSTID_ID", acoustId);
    }

    public void SetAccurateRipId(string accurateRipId)
    {
        SetString("ACCURATERIPDISCID", accurateRipId);
    }


    /// <summary>
    /// Stores the caller's list itself, not a copy. Later changes to that list show up here, and
    /// Clear or a reload empties it for the caller too.
    /// </summary>
    public void SetPictures(List<ImPictureFrame> pictures)
    {
        InternalPictures = pictures;
    }

    /// <summary>
    /// Snapshot of all fields in list order as PlainTagFrame objects; changing the returned list
    /// does not change the stored fields.
    /// </summary>
    public List<PlainTagFrame> Frames
    {
        get
        {
            var result = new List<PlainTagFrame>();
            foreach (var field in _commentFields)
            {
                result.Add(new PlainTagFrame(field.Key, field.Content!, false));
            }

            return result;
        }
    }

    #endregion
}
