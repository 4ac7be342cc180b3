/*
 * Reads an ID3v2 tag from a stream into one ordered in-memory list of frame objects, exposes each
 * metadata field as a getter and setter over that list, and writes the list back out.
 * LoadFromStream reads the header and skips any extended header. It then walks the frames itself
 * for major versions 3 and 4, with many recovery steps for malformed frames, or reopens the file
 * by name through TagLib for other versions. Getters find frames by key or by TXXX/COMM
 * description and mostly take the first match; setters update that match or append a new frame.
 * SaveToStream runs several normalising passes over the list, writes a provisional header and each
 * existing frame, then rewrites the header with the measured size.
 */
namespace ZalreLia.TagFormats.ID3v2
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Abstractions.Interfaces;
    using Abstractions.Models;
    using Abstractions.Structs;
    using Abstractions.Types;
    using Helpers;
    using Interfaces;
    using TagLib;
    using Frame = TagLib.Id3v2.Frame;
    using Tag = TagLib.Id3v2.Tag;
    using TextInformationFrame = TagLib.Id3v2.TextInformationFrame;

    public class Id3V2Tag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
    {
        /// <summary>
        /// Settings consulted for rating users, BPM format, album artist and release type mapping;
        /// they are also handed to every frame when it is written.
        /// </summary>
        private IIMTagSettings _iimTagSettings;
        /// <summary>
        /// Supplies the per-field custom keys and decides, through IsNative, which TXXX frames
        /// count as native for TxxxFrames and SetTxxxFrames; custom-field getters and setters check
        /// it for null.
        /// </summary>
        private ICustomFieldMapper _customFieldMapper;
        /// <summary>
        /// Set only by the version 2.2 path; while true, Size reports _id3V22Size instead of the
        /// header's on-disc size.
        /// </summary>
        private bool _isId3V22;
        private int _id3V22Size;
        /// <summary>
        /// Stream position at the moment LoadFromStream was entered, exposed unchanged through
        /// OffsetInStream.
        /// </summary>
        private int _offsetInStream;
        /// <summary>
        /// Reported by Exists; comes from the header's validity on load, or is forced true by
        /// ForceSetExists or a successful version 2.2 decode, and is reset by Clear.
        /// </summary>
        private bool _exists;
        private readonly Id3V2InternalHeader _id3V2InternalHeader;
        private int _majorVersion;
        private int _minorVersion;
        /// <summary>
        /// When true, APIC frames and the other fastload frames are skipped by their declared size
        /// instead of being parsed, so Pictures comes back empty for them.
        /// </summary>
        public bool FastDecoding;
        /// <summary>
        /// The single store every getter, setter and save pass works on; insertion order is kept,
        /// frames are written in this order, and lookups return the first match.
        /// </summary>
        private readonly List<Id3V2BaseTagFrame> _frameList;
        /// <summary>
        /// Passed to every header and frame read and write; LoadFromStream sets TrueId3V24 from the
        /// major version, and SaveToStream reads CompatibleMode and SaveId3V24 to decide on the
        /// version 2.3 downgrade.
        /// </summary>
        public Id3V2TagModes TagModes;
        /// <summary>
        /// Used on save to detect an .mp3 extension, and by the version 2.2 path to reopen the file
        /// through TagLib.
        /// </summary>
        private string _activeFilename;

        public Id3V2Tag(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
        {
            _iimTagSettings = iimTagSettings;
            _customFieldMapper = customFieldMapper;
            _id3V2InternalHeader = new Id3V2InternalHeader();
            _frameList = new List<Id3V2BaseTagFrame>();
        }

        /// <summary>
        /// Filled during decode when a padding header is met: the byte count from the padding start
        /// to the end of the tag. With the tag at offset 0, TagSize 1000 and padding starting at
        /// 900, it is 1000 + 10 - 900 = 110.
        /// </summary>
        public int PaddingSize { get; set; }
        /// <summary>
        /// True after a save in which nothing followed the 10-byte header, so the stream holds a
        /// bare header.
        /// </summary>
        public bool EmptyTagWritten { get; private set; }

        /// <summary>
        /// Absolute position of the tag start. LoadFromStream only seeks to its offset argument
        /// when this is still 0, and the frame loop uses it to bound the tag's end.
        /// </summary>
        public long GlobalTagOffset { get; set; }

        /// <summary>
        /// APIC frames drop their picture data before the list is emptied; version numbers,
        /// PaddingSize and GlobalTagOffset are left as they are.
        /// </summary>
        public void Clear()
        {
            _exists = false;
            _isId3V22 = false;

            foreach (var frame in _frameList)
            {
                if (frame is Id3V2APICFrame apic)
                {
                    apic.ClearData();
                }
            }

            _frameList.Clear();
        }

        /// <summary>
        /// FindTxxxFrame returns only the first frame per description, ignoring case, so any second
        /// frame with the same replay-gain description stays in the list.
        /// </summary>
        public void DeleteGainId3V2Tags()
        {
            var gainValue = FindTxxxFrame("REPLAYGAIN_TRACK_GAIN");
            if (gainValue != null)
            {
                _frameList.Remove(gainValue);
            }

            gainValue = FindTxxxFrame("REPLAYGAIN_TRACK_PEAK");
            if (gainValue != null)
            {
                _frameList.Remove(gainValue);
            }

            gainValue = FindTxxxFrame("REPLAYGAIN_ALBUM_GAIN");
            if (gainValue != null)
            {
                _frameList.Remove(gainValue);
            }

            gainValue = FindTxxxFrame("REPLAYGAIN_ALBUM_PEAK");
            if (gainValue != null)
            {
                _frameList.Remove(gainValue);
            }
        }

        /// <summary>
        /// Makes Exists report true even though no header was read or decoded.
        /// </summary>
        public void ForceSetExists()
        {
            _exists = true;
        }

        /// <summary>
        /// The position on entry is recorded before any seek. If GlobalTagOffset is already
        /// nonzero, no seek happens, so the caller must have the stream positioned on the header.
        /// </summary>
        public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0)
        {
            _offsetInStream = (int)stream.Position;
            _activeFilename = filename;

            if (GlobalTagOffset == 0)
            {
                stream.Seek(offset, SeekOrigin.Begin);
                GlobalTagOffset = offset;
            }

            // leaveOpen is true, so disposing the reader at the end of the method leaves the
            // caller's stream open.
            using var reader = new BinaryReader(stream, Encoding.ASCII, true);
            // Consumes the header and fills version, flags, size and validity; every step below
            // depends on these values.
            _id3V2InternalHeader.LoadFromStream(stream, true);

            _majorVersion = _id3V2InternalHeader.MajorVersion;
            _minorVersion = _id3V2InternalHeader.MinorVersion;
            _exists = _id3V2InternalHeader.ValidTag;

            // On an invalid header the method returns without clearing _frameList, so frames from
            // an earlier load remain visible.
            if (!_exists)
            {
                return;
            }

            TagModes.TrueId3V24 = _majorVersion == 4;

            if (_id3V2InternalHeader.ExtendedHeader)
            {
                // The stream is advanced, from its current position, by whatever count
                // Id3V2ExtendedHeader.Decode returns, so frame decoding starts after the extended
                // header.
                reader.BaseStream.Seek(Id3V2ExtendedHeader.Decode(stream, _majorVersion), SeekOrigin.Current);
            }

            // Versions 3 and 4 are parsed frame by frame here; every other major version goes to
            // the TagLib-based path, which ignores the stream and reopens the file.
            if (_majorVersion is 3 or 4)
            {
                InternalDecode(reader);
            }
            else
            {
                InternalDecodeId3V22(stream);
            }
        }

        /// <summary>
        /// Derived from the header's major version, unlike _isId3V22, which is set only after the
        /// version 2.2 decode finishes.
        /// </summary>
        public bool IsId3V22 => _majorVersion == 2;

        public void SaveToStream(Stream stream)
        {
            // The order of these passes matters. ClearMmjbFields blanks the four MMJB COMM frames
            // first, and ApplyHeliumRatingToMmjbFrame then refills only the preference one from
            // POPM. The preference survives a save only when SaveMMJBRating is on.
            ClearMmjbFields();

            // ★ helium rating and rating can be out of sync - this fixes the problem.
            ApplyHeliumRatingToMmjbFrame();

            // ★ sort order fields should only be present when they differ.
            AdjustSortOrderFieldsForSave();

            // Syncs the album-artist sort-order TXXX frame with TSO2 and, unless StoreITunesTags
            // is false, sets or removes TCMP from the ReleaseType TXXX frame.
            ConvertReleaseTypeToITunes();

            // Legacy TXXX and COMM frames are blanked, not removed, so they stay in the list.
            CleanupOldFields();

            // migrate tdrc to tdrl in case we need it.
            ConvertRecYearToRelYear();

            // The extension is lower-cased, so ".MP3" also counts; without a filename it stays
            // empty and neither the downgrade nor IsMp3File applies.
            var extension = string.Empty;
            if (!string.IsNullOrEmpty(_activeFilename))
            {
                extension = Path.GetExtension(_activeFilename).ToLowerInvariant();
            }

            // id3v2.4
            if (extension == ".mp3" && !TagModes.CompatibleMode && !TagModes.SaveId3V24)
            {
                // This runs after ConvertRecYearToRelYear, so a TDRL copied from TDRC moments
                // earlier is blanked again here, and TDRC is renamed TYER in the live list.
                ConvertFramesToId3V23();
            }

            // The provisional size is the sum of TotalFrameSize over every frame, existing or not.
            // If it is 0 or less, nothing is written and the stream is left untouched.
            _id3V2InternalHeader.Update((int)CalculateTotalTagSize(), TagModes);

            if (_id3V2InternalHeader.TagSize <= 0)
            {
                return;
            }

            // The checks against 10 and the rewrite at position 0 further down assume the header
            // is written here at position 0 of an otherwise empty stream.
            _id3V2InternalHeader.SaveToStream(stream);

            SortAttachedPictures();

            foreach (var frame in _frameList)
            {
                // Any TXXX/WXXX-type frame whose key is not WXXX is written as TXXX, whatever key
                // it was created or loaded with.
                if (frame is Id3V2TXXXWXXXFrame wxxx && wxxx.Key != "WXXX")
                {
                    wxxx.Key = "TXXX";
                }

                // Only frames reporting Exists are written; each is told whether the target is an
                // .mp3 file before it serialises itself.
                if (frame.Exists)
                {
                    frame.IsMp3File = extension == ".mp3";
                    frame.SaveToStream(stream, TagModes, _iimTagSettings);
                }
            }

            // Position 10 means only the 10-byte header went out.
            EmptyTagWritten = stream.Position == 10;

            if (!EmptyTagWritten)
            {
                // adjust tag size. this is easier than adding up the new tag size during writing.
                _id3V2InternalHeader.Update((int)stream.Position - 10, TagModes);
                stream.Position = 0;
                _id3V2InternalHeader.SaveToStream(stream);
            }

            // Leaves the stream at its end so the caller can append after the tag.
            stream.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// Keeps the MMJB preference COMM frame in step with the first POPM frame in the list,
        /// whichever user that frame belongs to.
        /// </summary>
        private void ApplyHeliumRatingToMmjbFrame()
        {
            if (TagModes.SaveMMJBRating == false)
            {
                return;
            }

            // get us our Helium rating frame
            var heliumRatingFrame = _frameList.FirstOrDefault(k => k.Key == "POPM");
            // Without any POPM frame the preference COMM frame keeps the empty content
            // ClearMmjbFields gave it.
            if (heliumRatingFrame == null)
            {
                return;
            }

            var legacyPreference = FindCommFrame("MusicMatch_Preference");
            if (legacyPreference != null)
            {
                // The cast relies on every frame keyed POPM being an Id3V2POPMFrame, which the
                // decoder and SetRating both ensure.
                legacyPreference.Content = Id3V2Helpers.ConvertRatingToMmjbPreference(((Id3V2POPMFrame)heliumRatingFrame).Rating);
            }
            else
            {
                // need to create.
                legacyPreference = new Id3V2COMMFrame("COMM")
                {
                    Language = "XXX",
                    Description = "MusicMatch_Preference",
                    Content = Id3V2Helpers.ConvertRatingToMmjbPreference(((Id3V2POPMFrame)heliumRatingFrame).Rating)
                };

                _frameList.Add(legacyPreference);
            }
        }

        /// <summary>
        /// Blanks TSOA, TSOP and TSOT when they equal the album, artist and title. Blanking, rather
        /// than removing, keeps the frame object in the list.
        /// </summary>
        private void AdjustSortOrderFieldsForSave()
        {
            if (TagModes.SaveOnlyDifferingSortOrder == false)
            {
                return;
            }

            var sortFrame = FindFrame("TSOA");

            if (sortFrame is { Exists: true })
            {
                Id3V2TextFrame textFrame = (Id3V2TextFrame)sortFrame;
                var albumStr = GetTextFrameContent("TALB");
                // string.Equals here is ordinal and case-sensitive, so a sort value differing only
                // in case from TALB is kept.
                if (string.Equals(textFrame.Content, albumStr))
                {
                    textFrame.SetContent(string.Empty);
                }
            }

            sortFrame = FindFrame("TSOP");

            if (sortFrame is { Exists: true })
            {
                Id3V2TextFrame textFrame = (Id3V2TextFrame)sortFrame;
                var artistStr = GetTextFrameContent("TPE1");
                if (string.Equals(textFrame.Content, artistStr))
                {
                    textFrame.SetContent(string.Empty);
                }
            }

            sortFrame = FindFrame("TSOT");

            if (sortFrame is { Exists: true })
            {
                Id3V2TextFrame textFrame = (Id3V2TextFrame)sortFrame;
                var titleStr = GetTextFrameContent("TIT2");
                if (string.Equals(textFrame.Content, titleStr))
                {
                    textFrame.SetContent(string.Empty);
                }
            }

            // do we have a album artist sort order Helium value set?  if so, see if it is the same as the album artist.  if it is, 
            // delete it.
            var albumArtistForSortFrame = FindTxxxFrame("#Helium Album Artist Sort Order");
            if (albumArtistForSortFrame == null)
            {
                return;
            }

            var sortOrderAlbumArtist = albumArtistForSortFrame.Content;
            var albumArtistFrame = FindTxxxFrame("AlbumArtist");
            // The comparison is against the AlbumArtist TXXX frame, not TPE2; equal content
            // removes the sort-order frame outright instead of blanking it.
            if (albumArtistFrame != null && string.Equals(albumArtistFrame.Content, sortOrderAlbumArtist))
            {
                _frameList.Remove(albumArtistForSortFrame);
            }
        }

        /// <summary>
        /// Adds TDRL copied from TDRC only when no TDRL exists; an existing TDRL is kept even when
        /// it differs from TDRC.
        /// </summary>
        private void ConvertRecYearToRelYear()
        {
            var rdlFrame = FindFrame("TDRL");
            var rdcFrame = FindFrame("TDRC");
            if (rdlFrame == null && rdcFrame != null)
            {
                var id3V2TextFrame = new Id3V2TextFrame("TDRL") { Content = ((Id3V2TextFrame)rdcFrame).Content };
                _frameList.Add(id3V2TextFrame);
            }
        }

        /// <summary>
        /// Despite its name, the first half syncs the album-artist sort-order TXXX frame with TSO2,
        /// and the second half maps release type to TCMP.
        /// </summary>
        private void ConvertReleaseTypeToITunes()
        {
            var txxx = FindTxxxFrame("#Helium Album Artist Sort Order");

            // Non-empty TXXX content wins: it is written into TSO2, which is created if missing or
            // overwritten if present.
            if (txxx != null && !string.IsNullOrEmpty(txxx.Content))
            {
                var tso2Frame = FindFrame("TSO2");
                if (tso2Frame == null)
                {
                    var textFrame = new Id3V2TextFrame("TSO2") { Content = txxx.Content };
                    _frameList.Add(textFrame);
                }
                else
                {
                    ((Id3V2TextFrame)tso2Frame).Content = txxx.Content;
                }
            }

            // convert to helium tso2
            if (txxx != null && string.IsNullOrEmpty(txxx.Content))
            {
                var tso2Frame = FindFrame("TSO2");
                if (tso2Frame != null)
                {
                    var textFrame = (Id3V2TextFrame)tso2Frame;
                    if (!string.IsNullOrEmpty(textFrame.Content))
                    {
                        txxx.Content = textFrame.Content;
                    }
                }
            }

            // IF setting says use them, do
            if (_iimTagSettings is { StoreITunesTags: false })
            {
                return;
            }

            var removeTcmp = false;

            txxx = FindTxxxFrame("ReleaseType");
            if (txxx != null)
            {
                var releaseType = ReleaseTypes.NotSet;
                // Non-numeric content leaves NotSet. The byte cast keeps only the low 8 bits, so
                // "257" becomes 1.
                if (int.TryParse(txxx.Content, out var releaseAsInt))
                {
                    releaseType = (ReleaseTypes)(byte)releaseAsInt;
                }

                // Only these three release types produce TCMP "1", creating the frame if needed.
                if (releaseType == ReleaseTypes.Compilation || releaseType == ReleaseTypes.SoundtrackCompilation || releaseType == ReleaseTypes.Anthology)
                {
                    var tCmp = FindFrame("TCMP");
                    if (tCmp == null)
                    {
                        var textFrame = new Id3V2TextFrame("TCMP") { Content = "1" };
                        _frameList.Add(textFrame);
                    }
                    else
                    {
                        ((Id3V2TextFrame)tCmp).Content = "1";
                    }
                }
                else
                {
                    {
                        // Any other release type, a missing ReleaseType TXXX frame, or unparseable
                        // content leads to removal of the first TCMP frame.
                        removeTcmp = true;
                    }
                }
            }
            else
            {
                {
                    removeTcmp = true;
                }
            }

            if (!removeTcmp)
            {
                return;
            }

            var tCmpFrame = FindFrame("TCMP");
            if (tCmpFrame != null)
            {
                _frameList.Remove(tCmpFrame);
            }
        }

        /// <summary>
        /// Each description matches the first COMM frame only, ignoring case; the frames stay in
        /// the list with empty content.
        /// </summary>
        private void ClearMmjbFields()
        {
            var frames = new List<string>
            {
                "MusicMatch_Mood",
                "MusicMatch_Preference",
                "MusicMatch_Situation",
                "MusicMatch_Tempo"
            };

            foreach (var frame in frames)
            {
                var commFrame = FindCommFrame(frame);
                if (commFrame != null)
                {
                    commFrame.Content = string.Empty;
                }
            }
        }

        /// <summary>
        /// Legacy TXXX and COMM frames are blanked rather than removed, so later getters that look
        /// at them find empty strings.
        /// </summary>
        private void CleanupOldFields()
        {
            var commFields = new List<string>
            {
                "MusicMatch_Mood"
            };

            // clear all these txxx frames
            var clearFields = new List<string>
            {
                "#Helium2 AlbumArtist",
                "#Helium Comment",
                "#Helium2 PartOfSeries",
                "#Helium Obscure",
                "#Helium2 ReleaseType",
                "MOOD"
            };

            foreach (var field in clearFields)
            {
                var txxx = FindTxxxFrame(field);
                if (txxx != null)
                {
                    txxx.Content = string.Empty;
                }
            }

            // clear all these comm frames
            foreach (var field in commFields)
            {
                var comm = FindCommFrame(field);
                if (comm != null)
                {
                    comm.Content = string.Empty;
                }
            }
        }

        /// <summary>
        /// Prepares the live list for a version 2.3 write. Frames keyed with version 2.4-only IDs
        /// are blanked, and TDRC and TDOR are renamed TYER and TORY. After a save the object
        /// therefore holds version 2.3 keys, and RecordingDate relies on its TYER fallback.
        /// </summary>
        private void ConvertFramesToId3V23()
        {
            // tmcl
            // tipl
            // tdrl
            // tdtg
            // tmoo
            // tpro
            // tsoa
            // tsop
            // tsot
            // tsst
            // wxxx
            foreach (var frame in _frameList)
            {
                var erase = false;
                switch (frame.Key)
                {
                    case "TMCL":
                    case "TIPL":
                    case "TDRL":
                    case "TDTG":
                    case "TMOO":
                    case "TPRO":
                    case "TSOA":
                    case "TSOP":
                    case "TSOT":
                    case "TSST":
                        erase = true;
                        break;
                    case "TDRC": // change TDRC to TYER
                        frame.Key = "TYER";
                        break;
                    case "TDOR":
                        frame.Key = "TORY";
                        break;
                }

                // Blanking goes through an Id3V2TextFrame cast, so every frame carrying one of
                // these keys is expected to be a text frame.
                if (erase)
                {
                    ((Id3V2TextFrame)frame).Content = string.Empty;
                }
            }
        }

        /// <summary>
        /// Counts every frame, including ones whose Exists is false; the result only sizes the
        /// provisional header, which is corrected after writing.
        /// </summary>
        private long CalculateTotalTagSize()
        {
            long totalSize = 0;
            foreach (var frame in _frameList)
            {
                totalSize += frame.TotalFrameSize;
            }

            return totalSize;
        }

        private static void SortAttachedPictures()
        {
        }

        /// <summary>
        /// This method returns TSO2 from iTunes.
        /// </summary>
        /// <value>
        /// The iTunes TSO2 content.
        /// </value>
        public string TunesTso2
        {
            get
            {
                var tSo2Frame = FindFrame("TSO2");
                return tSo2Frame != null ? ((Id3V2TextFrame)tSo2Frame).Content : string.Empty;
            }
        }

        /// <summary>
        /// First multiple comment.
        /// </summary>
        public string FirstMultipleComment
        {
            // Prefers a native comment whose description is "content", compared ignoring case
            // under the current culture; otherwise the first native comment; otherwise empty.
            get
            {
                var comments = CommFrames;
                var firstComment = comments.FirstOrDefault(x => x.Description.Equals("content", StringComparison.CurrentCultureIgnoreCase));
                firstComment ??= comments.FirstOrDefault();
                return firstComment != null ? firstComment.Content : string.Empty;
            }
        }

        /// <summary>
        /// Builds a new list on each call. Adding to or removing from the list does not touch the
        /// tag, but editing a returned frame does.
        /// </summary>
        public List<Id3V2COMMFrame> CommFrames
        {
            get
            {
                var comments = new List<Id3V2COMMFrame>();
                foreach (var frame in _frameList)
                {
                    if (frame is Id3V2COMMFrame { IsNative: true } comm)
                    {
                        comments.Add(comm);
                    }
                }

                return comments;
            }
        }

        public void ClearMultipleComments()
        {
            // An empty sequence makes SetCommFrames remove the native comments and add nothing
            // back.
            SetCommFrames(Array.Empty<IId3V2CommFrame>());
        }

        /// <summary>
        /// Null leaves every comment in place. Otherwise all native COMM frames are removed and the
        /// supplied ones appended, while non-native COMM frames are kept.
        /// </summary>
        public void SetCommFrames(IEnumerable<IId3V2CommFrame> commFrames)
        {
            if (commFrames == null)
            {
                return;
            }

            var allComments = new List<Id3V2COMMFrame>();
            foreach (var frame in _frameList)
            {
                if (frame is Id3V2COMMFrame { IsNative: true } comm)
                {
                    allComments.Add(comm);
                }
            }

            foreach (var comm in allComments)
            {
                _frameList.Remove(comm);
            }

            if (!commFrames.Any())
            {
                return;
            }

            // The foreach casts each item to Id3V2COMMFrame, so every supplied IId3V2CommFrame
            // must actually be that type or an InvalidCastException is thrown.
            foreach (Id3V2COMMFrame comm in commFrames)
            {
                _frameList.Add(comm);
            }
        }

        public List<Id3V2TXXXWXXXFrame> TxxxFrames
        {
            get
            {
                // Native status is decided per frame by IsNative with the custom-field mapper, so
                // the result depends on the mapper's configuration.
                var list = new List<Id3V2TXXXWXXXFrame>();
                foreach (var frame in _frameList)
                {
                    if (frame is Id3V2TXXXWXXXFrame txxx && txxx.IsNative(_customFieldMapper))
                    {
                        list.Add(txxx);
                    }
                }

                return list;
            }
        }

        public List<Id3V2TXXXWXXXFrame> TxxxFramesAll
        {
            get
            {
                // Returns every TXXX/WXXX-type frame, native or not, in list order.
                var list = new List<Id3V2TXXXWXXXFrame>();
                foreach (var frame in _frameList)
                {
                    if (frame is Id3V2TXXXWXXXFrame txxx)
                    {
                        list.Add(txxx);
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Null leaves the list alone. Otherwise only the native TXXX/WXXX-type frames are
        /// replaced; non-native ones stay, and supplied frames are appended without a duplicate
        /// check.
        /// </summary>
        public void SetTxxxFrames(List<Id3V2TXXXWXXXFrame> txxxFrames)
        {
            if (txxxFrames == null)
            {
                return;
            }

            var currentTxxxFrames = new List<Id3V2TXXXWXXXFrame>();
            foreach (var frame in _frameList)
            {
                if (frame is Id3V2TXXXWXXXFrame txxx && txxx.IsNative(_customFieldMapper))
                {
                    currentTxxxFrames.Add(txxx);
                }
            }

            foreach (var txxx in currentTxxxFrames)
            {
                _frameList.Remove(txxx);
            }

            foreach (var frame in txxxFrames)
            {
                _frameList.Add(frame);
            }
        }

        public bool HasMultipleComments
        {
            get
            {
                // Counts native COMM frames, so this is true even when there is exactly one.
                var commFrameCount = (from frame in _frameList
                                      where frame is Id3V2COMMFrame { IsNative: true }
                                      select frame).Count();
                return commFrameCount > 0;
            }
        }

        /// <summary>
        /// Matches both TXXX and WXXX frames, since both are Id3V2TXXXWXXXFrame, comparing
        /// descriptions ignoring case under the invariant culture; the first match wins.
        /// </summary>
        public Id3V2TXXXWXXXFrame FindTxxxFrame(string desc)
        {
            foreach (var frame in _frameList)
            {
                if (frame is Id3V2TXXXWXXXFrame txxx && string.Equals(txxx.Description, desc, StringComparison.InvariantCultureIgnoreCase))
                {
                    return txxx;
                }
            }

            return null;
        }

        private Id3V2BaseTagFrame FindFrame(string key)
        {
            // Exact ordinal key match; returns the first frame in list order or null.
            return _frameList.FirstOrDefault(k => k.Key == key);
        }

        private Id3V2POPMFrame FindPopmFrame(string name)
        {
            // Casts every POPM-keyed frame. The e-mail compare is ordinal and case-sensitive, so
            // "Default" and "default" count as different users.
            foreach (Id3V2POPMFrame frame in _frameList.Where(k => k.Key == "POPM"))
            {
                if (string.Equals(frame.EMail, name))
                {
                    return frame;
                }
            }

            return null;
        }

        private Id3V2COMMFrame FindCommFrame(string desc)
        {
            foreach (var frame in _frameList)
            {
                // Description compare ignores case under the current culture; passing an empty
                // string finds the main comment, the one with no description.
                if (frame is Id3V2COMMFrame comm && string.Equals(comm.Description, desc, StringComparison.CurrentCultureIgnoreCase))
                {
                    return comm;
                }
            }

            return null;
        }

        private Id3V2COMMFrame FindCommFrameExact(string desc, string content)
        {
            foreach (var frame in _frameList)
            {
                // Both description and content must match exactly, case included. The decoder uses
                // this to drop a COMM frame already present with identical text.
                if (frame is Id3V2COMMFrame comm && string.Equals(comm.Description, desc) && string.Equals(comm.Content, content))
                {
                    return comm;
                }
            }

            return null;
        }

        public bool HasIncorrectApicMimeFrames
        {
            get
            {
                foreach (var frame in _frameList)
                {
                    // True as soon as any loaded APIC frame reports an incorrect MIME type.
                    if (frame is Id3V2APICFrame apic && apic.IncorrectMime)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private void InternalDecode(BinaryReader reader)
        {
            // Clearing first makes a reload replace the previous frames rather than add to them.
            _frameList.Clear();

            // local
            var id3V2FrameHeader = new Id3V2FrameHeader();
            // breakout ends the loop once a padding header is recognised; prevOffset and lockCount
            // stop the loop after repeated passes that leave the position unchanged.
            var breakout = false;
            long prevOffset = 0;
            var lockCount = 0;
            var hasNormFrame = false;

            // The loop bound is TagSize plus the tag start, without the 10 header bytes. With
            // GlobalTagOffset 0 and TagSize 4000, headers are read while the position is below
            // 4000.
            var tagSize = _id3V2InternalHeader.TagSize + GlobalTagOffset;

            while (reader.BaseStream.Position < tagSize && !breakout)
            {
                if (reader.BaseStream.Position >= reader.BaseStream.Length)
                {
                    break;
                }

                id3V2FrameHeader.LoadFromStream(reader, TagModes);

                // lockCount is never reset, so it counts all no-progress passes in the whole tag;
                // the 11th such pass stops decoding.
                if (reader.BaseStream.Position == prevOffset)
                {
                    lockCount += 1;

                    // needed? looks like breakout is set in this case....
                    if (lockCount > 10)
                    {
                        break;
                    }
                }

                prevOffset = reader.BaseStream.Position;

                // For this key the position steps back 11 bytes from the end of the header just
                // read, and the header is read again from there.
                if (id3V2FrameHeader.Key == "PIC\0")
                {
                    reader.BaseStream.Position -= 11;
                    id3V2FrameHeader.LoadFromStream(reader, TagModes);
                }

                // correct key?
                if (!Id3V2Helpers.IsValidId3V2Key(id3V2FrameHeader.Key))
                {
                    // padding?
                    breakout = id3V2FrameHeader.IsPadding;
                    if (!breakout)
                    {
                        // rewind to start of header
                        reader.BaseStream.Position -= 9;
                    }
                    else
                    {
                        // rewind back to four null chars - need this for setting padding size
                        reader.BaseStream.Position -= 10;
                        // set padding length
                        PaddingSize = (int)((_id3V2InternalHeader.TagSize + 10) - reader.BaseStream.Position);
                    }
                }
                else
                {
                    // data length?
                    if (id3V2FrameHeader.DataLengthIndicator)
                    {
                        reader.BaseStream.Position += 4;
                    }

                    // These two locals peek at the next 4 bytes and then restore the position, so
                    // the peek consumes nothing.
                    long nextFramePosition;
                    string testKey;

                    // iTunes NCON frame.
                    if (id3V2FrameHeader.Key == "NCON")
                    {
                        var undefinedFrame = new Id3V2UndefinedFrame(id3V2FrameHeader, string.Empty);
                        undefinedFrame.LoadFromStream(reader.BaseStream, false);

                        nextFramePosition = reader.BaseStream.Position;
                        testKey = ValviDexHelpers.GetFixedSizeString(reader.BaseStream, 4);
                        reader.BaseStream.Position = nextFramePosition;

                        if (!ValidId3V2Frames.IsValid(testKey))
                        {
                            break;
                        }
                    }

                    // iTunes MJCF Frame
                    if (id3V2FrameHeader.Key == "MJCF")
                    {
                        var undefinedFrame = new Id3V2UndefinedFrame(id3V2FrameHeader, string.Empty);
                        undefinedFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                    }
                    else if (id3V2FrameHeader.Key == "WOAR" && id3V2FrameHeader.Size == 1)
                    {
                        reader.BaseStream.Position += 1;
                    }
                    else
                    {
                        // After NORM the decoder skips 86 bytes and reads the real next header.
                        // hasNormFrame makes ConvertNormTag recompute the tag size once the loop
                        // ends.
                        if (id3V2FrameHeader.Key == "NORM")
                        {
                            hasNormFrame = true;

                            // seek past the 86 bytes of nulls right after the first frame
                            reader.BaseStream.Position += 86;

                            // now, decode the normal norm frame next frame.
                            id3V2FrameHeader.LoadFromStream(reader, TagModes);

                            // we use the description field to determine what action to take, so patch the value.
                            if (id3V2FrameHeader.Key == "COM ")
                            {
                                id3V2FrameHeader.Key = "COMM";
                            }
                        }

                        // 3ext frame. Bail out, we won't read it.
                        if (id3V2FrameHeader.Key == "\0\0MP" && id3V2FrameHeader.FirstFourBytesAsString == "3ext")
                        {
                            // done.
                            reader.BaseStream.Position += _id3V2InternalHeader.TagSize;
                            break;
                        }

                        if (id3V2FrameHeader.Key == "\0MP3")
                        {
                            // PopSoda metadata tag.
                            reader.BaseStream.Position += _id3V2InternalHeader.TagSize;
                            break;
                        }

                        if (id3V2FrameHeader.Key == "MP3e")
                        {
                            // we won't handle this.
                            reader.BaseStream.Position += _id3V2InternalHeader.TagSize;
                            break;
                        }

                        // "A transformation that may be used to ensure these critera are met is to insert a zero
                        // byte (%00000000) between the first and second byte wherever the first unsynchronisation
                        // criteria is not met. Note that this transformation shall not be applied to the ID3v2
                        // header. A full description of the synchronisation scheme and other methods that may help
                        // preventing false synchronisations can be found in section 5." Found at http://id3.org/id3v2.4.0-structure
                        // 
                        // Previously this code looked only for errors such as the comm tag, but a number of files
                        // out in the wild use someone else's synchronization code.
                        if (id3V2FrameHeader.Key == "COMM" && id3V2FrameHeader.Size == 2)
                        {
                            reader.BaseStream.Position += 2;
                            var preview = new Id3V2FrameHeader();
                            preview.LoadFromStream(reader, TagModes);
                            if (!ValidId3V2Frames.IsValidExtended(preview.Key))
                            {
                                reader.BaseStream.Position -= 12;
                            }
                            else
                            {
                                reader.BaseStream.Position -= 10;
                                id3V2FrameHeader.LoadFromStream(reader, TagModes);
                            }
                        }

                        // padding
                        if (id3V2FrameHeader.Key[0] == '\0')
                        {
                            reader.BaseStream.Position++;
                            break;
                        }

                        // always reset if TEMP tag got here.
                        if (ValidId3V2Frames.IsValid(id3V2FrameHeader.FirstFourBytesAsString))
                        {
                            reader.BaseStream.Position -= 6;
                            id3V2FrameHeader.LoadFromStream(reader, TagModes);
                        }

                        // The peek looks at the first 4 bytes of this frame's data.
                        nextFramePosition = reader.BaseStream.Position;
                        testKey = ValviDexHelpers.GetFixedSizeString(reader.BaseStream, 4);
                        reader.BaseStream.Position = nextFramePosition;

                        // The whole parse block runs only when the frame data does not begin with
                        // a valid key. Otherwise this frame's body is left unread, and the next
                        // pass reads those bytes as a header.
                        if (!ValidId3V2Frames.IsValid(testKey))
                        {
                            if (!Id3V2Helpers.IsExperimentalFrame(id3V2FrameHeader.Key) && !ValidId3V2Frames.IsValid(id3V2FrameHeader.Key))
                            {
                                // An unknown, non-experimental key ends decoding. The seek is to
                                // TagSize measured from the stream start, not from
                                // GlobalTagOffset.
                                reader.BaseStream.Seek(_id3V2InternalHeader.TagSize, SeekOrigin.Begin);
                                break;
                            }

                            // Compressed frames are skipped by their declared size and never
                            // decoded.
                            if (id3V2FrameHeader.Compression)
                            {
                                reader.BaseStream.Seek(id3V2FrameHeader.Size, SeekOrigin.Current);
                            }
                            else if (FastDecoding && FastloadId3V2Frames.IsFastloadFrame(id3V2FrameHeader.Key))
                            {
                                // don't bother.  <APIC> is fastload, but lets us inspect it in
                                // case we get a bunch of slipshod frames.  once in a great
                                // while we get a lancaster style APIC where we don't get
                                // a size prefix.  still, we check the following bytes for
                                // a valid frame and take remedial action if we still don't
                                // get one.
                                reader.BaseStream.Seek(id3V2FrameHeader.Size, SeekOrigin.Current);
                            }
                            else if (id3V2FrameHeader.Key == "APIC")
                            {
                                // Only APIC frames larger than 32 bytes are parsed, and only when
                                // FastDecoding is off; smaller ones are skipped by size.
                                if (FastDecoding)
                                {
                                    reader.BaseStream.Seek(id3V2FrameHeader.Size, SeekOrigin.Current);
                                }
                                else if (id3V2FrameHeader.Size > 32)
                                {
                                    var originalPosition = reader.BaseStream.Position;
                                    var apicFrame = new Id3V2APICFrame(id3V2FrameHeader, string.Empty) { Session = _iimTagSettings };
                                    apicFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);

                                    // rewind.  risky?
                                    if (apicFrame.HasErrors)
                                    {
                                        reader.BaseStream.Position = originalPosition;
                                        reader.BaseStream.Seek(id3V2FrameHeader.Size, SeekOrigin.Current);
                                    }
                                    else
                                    {
                                        _frameList.Add(apicFrame);
                                    }
                                }
                                else
                                {
                                    reader.BaseStream.Seek(id3V2FrameHeader.Size, SeekOrigin.Current);
                                }
                            }
                            else if (id3V2FrameHeader.Key == "COMM")
                            {
                                // Any exception while reading a comment stops decoding entirely.
                                // Comments already decoded stay, and exact duplicates of an
                                // earlier comment are not added.
                                var comment = new Id3V2COMMFrame(id3V2FrameHeader, string.Empty) { TagSize = _id3V2InternalHeader.TagSize};
                                try
                                {
                                    comment.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                    if (FindCommFrameExact(comment.Description, comment.Content) == null)
                                    {
                                        _frameList.Add(comment);
                                    }
                                }
                                catch (Exception)
                                {
                                    break;
                                }
                            }
                            else if (id3V2FrameHeader.Key == "TXXX")
                            {
                                var passedOk = true;
                                var txxx = new Id3V2TXXXWXXXFrame(id3V2FrameHeader, string.Empty);
                                // A TXXX frame that throws while loading is not added, and
                                // decoding carries on from wherever the stream was left.
                                try
                                {
                                    txxx.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                }
                                catch (Exception)
                                {
                                    passedOk = false;
                                }

                                if (passedOk)
                                {
                                    // The legacy rating description is renamed, and its content is
                                    // rescaled through UpsizeSmallRating.
                                    if (txxx.Description == "#Helium2 Rating")
                                    {
                                        txxx.Description = "#Helium Rating";
                                        txxx.Content = ValviDexHelpers.UpsizeSmallRating(txxx.Content);
                                    }
                                    else if (txxx.Description == "MOOD")
                                    {
                                        // A MOOD TXXX frame is turned into TMOO only when no TMOO
                                        // exists yet; the TXXX frame itself is never kept.
                                        if (_frameList.FirstOrDefault(k => k.Key == "TMOO") == null)
                                        {
                                            var frame = new Id3V2TextFrame { Key = "TMOO" };
                                            frame.SetContent(txxx.Content);
                                            _frameList.Add(frame);
                                        }

                                        passedOk = false;
                                    }
                                    else if (txxx.Description == "ALBUM ARTIST")
                                    {
                                        // TXXX frames described exactly "ALBUM ARTIST" are dropped
                                        // on load.
                                        passedOk = false;
                                    }

                                    // The duplicate check ignores case and also matches WXXX
                                    // frames, so only the first frame per description survives.
                                    if (passedOk && FindTxxxFrame(txxx.Description) == null)
                                    {
                                        _frameList.Add(txxx);
                                    }
                                }
                            }
                            else if (id3V2FrameHeader.Key == "WXXX")
                            {
                                var wxxx = new Id3V2TXXXWXXXFrame(id3V2FrameHeader, string.Empty);
                                wxxx.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                // WXXX frames share the duplicate check with TXXX frames, so a
                                // WXXX whose description matches an earlier TXXX is dropped.
                                if (FindTxxxFrame(wxxx.Description) == null)
                                {
                                    _frameList.Add(wxxx);
                                }
                            }
                            else if (id3V2FrameHeader.Key == "USLT")
                            {
                                // Every USLT frame is kept, duplicates included, while the Lyrics
                                // getter reads only the first.
                                var uslt = new Id3V2USLTFrame(id3V2FrameHeader, string.Empty);
                                uslt.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                _frameList.Add(uslt);
                            }
                            else if (id3V2FrameHeader.Key == "POPM")
                            {
                                // some files are so messed up that we can't even load them here.
                                try
                                {
                                    // Duplicates are decided by e-mail, ordinal and
                                    // case-sensitive. Ratings are clamped through
                                    // CorrectRatingBounds before being kept, and a frame that
                                    // throws is skipped.
                                    var rating = new Id3V2POPMFrame(id3V2FrameHeader, string.Empty);
                                    rating.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);

                                    // there have been many occurrences of multiple ratings in a single file - don't add dupes.
                                    if (FindPopmFrame(rating.EMail) == null)
                                    {
                                        rating.Rating = (byte)ValviDexHelpers.CorrectRatingBounds(rating.Rating);
                                        _frameList.Add(rating);
                                    }
                                }
                                catch (Exception)
                                {
                                    // don't add, keep going.
                                }
                            }
                            else if (id3V2FrameHeader.Key == "PCNT")
                            {
                                // Every PCNT frame is kept, but PlayCounter and SetPlayCounter use
                                // only the first one.
                                var pcnt = new Id3V2PCNTFrame(id3V2FrameHeader, string.Empty);
                                pcnt.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                _frameList.Add(pcnt);
                            }
                            else if (Id3V2WebFrames.IsWebFrame(id3V2FrameHeader.Key))
                            {
                                var webFrame = new Id3V2WebFrame(id3V2FrameHeader, string.Empty);
                                webFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                // Only the first web frame per key is kept; later ones are still
                                // read so the stream moves past them.
                                if (_frameList.FirstOrDefault(x => x.Key == id3V2FrameHeader.Key) == null)
                                {
                                    _frameList.Add(webFrame);
                                }
                            }
                            else if (Id3V2Helpers.IsExperimentalFrame(id3V2FrameHeader.Key))
                            {
                                // no really big experimental frames - 1mb
                                if (id3V2FrameHeader.Size < 1024 * 1024 && id3V2FrameHeader.Size > 0)
                                {
                                    var expFrame = new Id3V2UndefinedFrame(id3V2FrameHeader, string.Empty);
                                    expFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                    _frameList.Add(expFrame);
                                }
                            }
                            else if (Id3V2UnhandledFrames.IsUnhandledFrame(id3V2FrameHeader.Key))
                            {
                                var unhandledFrame = new Id3V2UndefinedFrame(id3V2FrameHeader, string.Empty);
                                unhandledFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                _frameList.Add(unhandledFrame);
                            }
                            else if (Id3V2TextFrames.IsTextFrame(id3V2FrameHeader.Key))
                            {
                                // Later frames with a key already present are read, to move the
                                // stream past them, but are not kept.
                                var textFrame = new Id3V2TextFrame(id3V2FrameHeader, string.Empty);
                                textFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                if (_frameList.FirstOrDefault(x => x.Key == id3V2FrameHeader.Key) == null)
                                {
                                    _frameList.Add(textFrame);
                                }
                            }
                            else
                            {
                                // Keys that reach this point go through InternalFrameConversion
                                // unless the header reports padding.
                                breakout = id3V2FrameHeader.IsPadding;
                                if (!breakout)
                                {
                                    InternalFrameConversion(id3V2FrameHeader, reader);
                                }
                            }
                        }
                    }
                }
            } // while (reader.BaseStream.Position < tagSize && breakout == false)

            // Some files(XM?) save TPE1 tags with a null separation.  Join them into a string and create
            // a #Helium Multiple Artists frame to preserve the original results.
            ConvertMultipleTpe1();

            // Runs after the loop so every TXXX frame is already in the list when descriptions are
            // mapped to standard frames.
            ConvertMp3TagFields();

            // final conversion - need to convert any remaining tyer frames into tdrc here so music editors with
            // no id3v2.4 support can use them.  we can't do this until we are finished with the file, because
            // we may have TYER|TDAT|TIME - we will need all three to properly set the year.
            var tYerFrame = FindFrame("TYER");
            var tdRcFrame = FindFrame("TDRC");

            if (tdRcFrame == null && tYerFrame != null)
            {
                // need to convert - easy conversion, since we just need to convert the key. Keep content.
                tYerFrame.Key = "TDRC";
            }
            else if (tdRcFrame != null && tYerFrame != null)
            {
                // delete tyer
                ((Id3V2TextFrame)tYerFrame).SetContent(string.Empty);
            }

            if (hasNormFrame)
            {
                ConvertNormTag(reader);
            }
        }
        
        /// <summary>
        /// Only the first TPE1 is examined. Null separators become commas: "A\0B" becomes "A,B". A
        /// multiple-artists TXXX frame is added only when none exists.
        /// </summary>
        private void ConvertMultipleTpe1()
        {
            var tpe1Frame = _frameList.FirstOrDefault(k => k.Key == "TPE1");
            if (tpe1Frame == null)
            {
                return;
            }

            var tpe1AsText = (Id3V2TextFrame)tpe1Frame;

            var tpe1Content = tpe1AsText.Content;
            if (!tpe1Content.Contains('\0'))
            {
                return;
            }

            var tokens = tpe1Content.Split('\0');
            var artists = string.Join(",", tokens);
            tpe1AsText.SetContent(artists);

            // see if we have multipleartists
            var multipleArtistFrame = FindTxxxFrame("#Helium Multiple Artists");
            if (multipleArtistFrame != null)
            {
                return;
            }

            // don't have frameMultiple - add it, converting the artists to pipe format with comma followed by pipe.
            multipleArtistFrame = new Id3V2TXXXWXXXFrame("TXXX")
            {
                Description = "#Helium Multiple Artists"
            };

            var fixedArtists = artists.Replace(",", "|,");
            fixedArtists = fixedArtists[..^1];
            multipleArtistFrame.Content = fixedArtists;
            _frameList.Add(multipleArtistFrame);
        }

        /// <summary>
        /// Fills standard frames from TXXX frames left by other taggers, without overwriting: TSST
        /// from SETSUBTITLE, and TPE2 from AlbumArtist when StoreITunesTags is on.
        /// </summary>
        private void ConvertMp3TagFields()
        {
            var txxx = FindTxxxFrame("SETSUBTITLE");
            if (txxx != null)
            {
                if (_frameList.FirstOrDefault(k => k.Key == "TSST") == null)
                {
                    var textFrame = new Id3V2TextFrame("TSST");
                    textFrame.SetContent(txxx.Content);
                    _frameList.Add(textFrame);
                }
            }

            txxx = FindTxxxFrame("AlbumArtist");
            if (txxx != null)
            {
                if (_frameList.FirstOrDefault(k => k.Key == "TPE2") == null && _iimTagSettings.StoreITunesTags)
                {
                    var textFrame = new Id3V2TextFrame("TPE2");
                    textFrame.SetContent(txxx.Content);
                    _frameList.Add(textFrame);
                }
            }

            // ReleaseType is NotSet here when no numeric release-type TXXX exists and no TCMP "1"
            // is present.
            if (ReleaseType == ReleaseTypes.NotSet)
            {
                // The lookup ignores case, so this finds the same frame as "ReleaseType" and can
                // turn a text label into a number.
                txxx = FindTxxxFrame("releasetype");

                if (txxx != null && _iimTagSettings.ReleaseTypeMapper != null)
                {
                    foreach (var type in _iimTagSettings.ReleaseTypeMapper.Keys)
                    {
                        // Labels are matched against the mapper's values ignoring case; the first
                        // match clears the text and SetReleaseType writes the enum number into
                        // that same TXXX frame.
                        if (_iimTagSettings.ReleaseTypeMapper[type].Equals(txxx.Content, StringComparison.CurrentCultureIgnoreCase))
                        {
                            txxx.Content = string.Empty;
                            SetReleaseType(type);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least one decoded frame, because it seeks to the end of the last one. It then
        /// reads headers until one reports padding and fixes the tag size from where that stops.
        /// </summary>
        private void ConvertNormTag(BinaryReader reader)
        {
            // populate tagsize - previously not set due to 86 null bytes.
            // we already know the last frame so jump over it and hunt for next frame.
            var last = _frameList[_frameList.Count - 1];
            var temp = last.OffsetInStream + last.FrameSize;
            reader.BaseStream.Seek(temp, SeekOrigin.Begin);
            var header = new Id3V2FrameHeader();

            while (!header.IsPadding)
            {
                header.LoadFromStream(reader, TagModes);
            }

            // 6 comes from the frame header above.  The spec is wrong as I learned the hard way :-D
            temp = reader.BaseStream.Position - 6 - 10 - 1;
            _id3V2InternalHeader.AdjustTagSize((int)temp);
        }

        private void InternalFrameConversion(Id3V2FrameHeader id3V2FrameHeader, BinaryReader reader)
        {
            // A TCMP frame is never kept itself. Content "1" adds a ReleaseType TXXX frame with
            // the compilation number only if none exists, and any other content is read and
            // discarded.
            if (id3V2FrameHeader.Key == "TCMP")
            {
                // if we have iTunes compilation header, then mark them as album.
                var textFrame = new Id3V2TextFrame(id3V2FrameHeader, string.Empty);
                textFrame.LoadFromStream(reader.BaseStream, false);
                if (textFrame.Content == "1")
                {
                    var releaseTypeHorius = FindTxxxFrame("ReleaseType");

                    if (releaseTypeHorius == null)
                    {
                        releaseTypeHorius = new Id3V2TXXXWXXXFrame(id3V2FrameHeader, "TXXX")
                        {
                            Description = "ReleaseType",

                            // this should really be a constant, but we only have it in util.dll
                            Content = ((int)ReleaseTypes.Compilation).ToString()
                        };

                        _frameList.Add(releaseTypeHorius);
                    }
                }
            }
            else if (id3V2FrameHeader.Key == "TYER")
            {
                // A frame built from the TYER header with "TDRC" as its second argument is added
                // only while no frame keyed TDRC exists; otherwise the data is skipped by its
                // size.
                if (_frameList.FirstOrDefault(k => k.Key == "TDRC") == null)
                {
                    var tdRcFrame = new Id3V2TextFrame(id3V2FrameHeader, "TDRC");
                    tdRcFrame.LoadFromStream(reader.BaseStream, false);
                    _frameList.Add(tdRcFrame);
                }
                else
                {
                    reader.BaseStream.Position += id3V2FrameHeader.Size;
                }
            }
            else if (id3V2FrameHeader.Key == "TORY")
            {
                if (_frameList.FirstOrDefault(k => k.Key == "TDOR") == null)
                {
                    var tdorFrame = new Id3V2TextFrame(id3V2FrameHeader, "TDOR");
                    tdorFrame.LoadFromStream(reader.BaseStream, false);
                    _frameList.Add(tdorFrame);
                }
                else
                {
                    reader.BaseStream.Position += id3V2FrameHeader.Size;
                }
            }
            else if (id3V2FrameHeader.Key == "IPLS")
            {
                // IPLS is handled like TYER and TORY, using "TIPL" as the second argument and
                // skipping the data when a TIPL frame already exists.
                if (_frameList.FirstOrDefault(k => k.Key == "TIPL") == null)
                {
                    var tiplFrame = new Id3V2TextFrame(id3V2FrameHeader, "TIPL");
                    tiplFrame.LoadFromStream(reader.BaseStream, false);
                    _frameList.Add(tiplFrame);
                }
                else
                {
                    reader.BaseStream.Position += id3V2FrameHeader.Size;
                }
            }
            else
            {
                // Sizes above 128 KB, or negative, are not trusted. Stepping back 9 bytes makes
                // the next pass rescan from one byte after this header's start.
                if (id3V2FrameHeader.Size is > 131072 or < 0)
                {
                    reader.BaseStream.Position -= 9;
                    return;
                }

                // Any other key is kept as an undefined frame, so unknown data is written back on
                // save.
                var id3Undefined = new Id3V2UndefinedFrame(id3V2FrameHeader, string.Empty);
                id3Undefined.LoadFromStream(reader.BaseStream, false);
                _frameList.Add(id3Undefined);
            }
        }

        private static string TransformId3V22Key(string key)
        {
            // Only these keys are translated; TCON maps to itself, and any other key is returned
            // unchanged in its original case.
            var rosetta = new Dictionary<string, string>
            {
                { "TCON", "TCON" },
                { "TST", "TSOT" },
                { "TSA", "TSOA" },
                { "TSP", "TSOP" },
                { "TS2", "TSO2" }
            };

            return rosetta.TryGetValue(key.ToUpperInvariant(), out var frameKey) ? frameKey : key;
        }

        private void InternalDecodeId3V22(Stream stream)
        {
            _frameList.Clear();

            // The stream argument is not read. The whole tag comes from TagLib opening
            // _activeFilename, so a real file path must have been passed to LoadFromStream.
            if (TagLib.File.Create(_activeFilename).GetTag(TagTypes.Id3v2) is not Tag id3V2)
            {
                return;
            }

            // Only text frames, using their first string, and comment frames are carried over, and
            // only when non-empty; every other TagLib frame type is dropped.
            foreach (var frame in id3V2.GetFrames())
            {
                if (frame is TextInformationFrame textFrame)
                {
                    var key = Encoding.ASCII.GetString(textFrame.FrameId.Data);
                    var value = textFrame.Text.FirstOrDefault();
                    if (!string.IsNullOrEmpty(value))
                    {
                        _frameList.Add(new Id3V2TextFrame
                        {
                            Key = TransformId3V22Key(key),
                            Content = value
                        });
                    }
                }
                else if (frame is TagLib.Id3v2.CommentsFrame commentFrame)
                {
                    var desc = commentFrame.Description;
                    var value = commentFrame.Text;
                    if (!string.IsNullOrEmpty(value))
                    {
                        _frameList.Add(new Id3V2COMMFrame
                        {
                            Key = "COMM",
                            Description = desc,
                            Content = value
                        });
                    }
                }
            }

            // position to first byte after the tag
            stream.Position = _id3V2InternalHeader.TagSize + 10;

            _isId3V22 = true;
            _id3V22Size = _id3V2InternalHeader.TagSize + 10;
            _exists = true;
        }

        public long OffsetInStream => _offsetInStream;

        public bool Exists => _exists;

        public string Name => "ID3v2";

        public string Version => $"{_majorVersion}.{_minorVersion}";

        public long Size
        {
            // Version 2.2 reports the header-derived total including the 10-byte header; a missing
            // tag reports 0.
            get
            {
                if (_isId3V22)
                {
                    return _id3V22Size;
                }

                return _exists ? _id3V2InternalHeader.SizeOnDisc : 0;
            }
        }

        /// <summary>
        /// A missing frame gives GetTextFrameContent's empty string, so the date is populated from
        /// empty text.
        /// </summary>
        ImDate GetDate(string key)
        {
            var content = GetTextFrameContent(key);
            ImDate date = new ImDate();
            date.Populate(content);
            return date;
        }

        /// <summary>
        /// A missing frame yields -1 for both Current and Total, so callers can tell "no frame"
        /// apart from a parsed value.
        /// </summary>
        ImTrackNumber GetTrackNumber(string key)
        {
            var ret = new ImTrackNumber();
            var frame = _frameList.FirstOrDefault(k => k.Key == key);
            if (frame != null)
            {
                ret.Populate(((Id3V2TextFrame)frame).Content);
            }
            else
            {
                ret.Current = -1;
                ret.Total = -1;
            }

            return ret;
        }

        string GetTextFrameContent(string key)
        {
            // First frame with the key, cast to Id3V2TextFrame, so the key must belong to a text
            // frame; a missing frame gives an empty string.
            var frame = _frameList.FirstOrDefault(k => k.Key == key);
            if (frame != null)
            {
                return ((Id3V2TextFrame)frame).Content;
            }

            return string.Empty;
        }

        string GetCommFrameContent(string key)
        {
            var frame = FindCommFrame(key);
            if (frame != null)
            {
                return frame.Content;
            }

            return string.Empty;
        }

        private string GetWebFrameContent(string key)
        {
            // Returns the Url of the first frame with the key, cast to Id3V2WebFrame.
            var frame = _frameList.FirstOrDefault(k => k.Key == key);
            return frame != null ? ((Id3V2WebFrame)frame).Url : string.Empty;
        }

        string GetTxxxFrameContent(string description)
        {
            var frame = FindTxxxFrame(description);
            if (frame != null)
            {
                return frame.Content;
            }

            return string.Empty;
        }

        public string Artist => GetTextFrameContent("TPE1");

        public string Title => GetTextFrameContent("TIT2");

        public string Album => GetTextFrameContent("TALB");

        /// <summary>
        /// The main comment is the COMM frame with an empty description.
        /// </summary>
        public string Comment => GetCommFrameContent(string.Empty);

        public string Genre
        {
            get
            {
                var genre = GetTextFrameContent("TCON");
                // Only non-empty TCON text goes through TranslateGenre.
                return string.IsNullOrEmpty(genre) ? string.Empty : Id3V2Helpers.TranslateGenre(genre);
            }
        }

        public string ISRC => GetTextFrameContent("TSRC");

        public string Lyrics
        {
            get
            {
                // The first USLT frame wins; only without any USLT is the LYRICS TXXX frame
                // consulted.
                var lyricsFrame = _frameList.FirstOrDefault(k => k.Key == "USLT");
                if (lyricsFrame != null)
                {
                    return ((Id3V2USLTFrame)lyricsFrame).Content;
                }

                var lyricsTxxxFrame = FindTxxxFrame("LYRICS");
                return lyricsTxxxFrame != null ? lyricsTxxxFrame.Content : string.Empty;
            }
        }

        public string Subtitle => GetTextFrameContent("TIT3");

        public string AlbumArtist
        {
            // Three TXXX descriptions are tried in turn, and only non-empty content counts; TPE2
            // is used only when ReadAlbumArtistFromTPE2 is set. With empty TXXX frames and TPE2
            // "X", the result is "X" or empty depending on that setting.
            get
            {
                var albumArtist = GetTextFrameContent("TPE2");

                var altAlbumArtistFrame = FindTxxxFrame("AlbumArtist");
                if (altAlbumArtistFrame != null && !string.IsNullOrEmpty(altAlbumArtistFrame.Content))
                {
                    return altAlbumArtistFrame.Content;
                }

                altAlbumArtistFrame = FindTxxxFrame("Album Artist");
                if (altAlbumArtistFrame != null && !string.IsNullOrEmpty(altAlbumArtistFrame.Content))
                {
                    return altAlbumArtistFrame.Content;
                }

                altAlbumArtistFrame = FindTxxxFrame("#Helium2 AlbumArtist");
                if (altAlbumArtistFrame != null && !string.IsNullOrEmpty(altAlbumArtistFrame.Content))
                {
                    return altAlbumArtistFrame.Content;
                }

                return _iimTagSettings.ReadAlbumArtistFromTPE2 ? albumArtist : string.Empty;
            }
        }

        public string Remix => GetTextFrameContent("TPE4");

        public string ArtistSortOrder => GetTextFrameContent("TSOP");

        public string AlbumSortOrder => GetTextFrameContent("TSOA");

        public string TitleSortOrder => GetTextFrameContent("TSOT");

        /// <summary>
        /// Reads the same TPE2 frame that AlbumArtist can fall back to.
        /// </summary>
        public string BandOrchestra => GetTextFrameContent("TPE2");

        public string Biography
        {
            get
            {
                var comment = FindCommFrame("MusicMatch_Bio");
                return comment != null ? comment.Content : string.Empty;
            }
        }

        public string Bpm => GetTextFrameContent("TBPM");

        public string Composer => GetTextFrameContent("TCOM");

        public string Conductor => GetTextFrameContent("TPE3");

        public string Copyright => GetTextFrameContent("TCOP");

        public string EncodedBy => GetTextFrameContent("TENC");

        public string Lyricist => GetTextFrameContent("TEXT");

        public string Mood
        {
            get
            {
                // TMOO wins when non-empty; the MMJB mood COMM frame is only the fallback.
                var mood = GetTextFrameContent("TMOO");
                if (!string.IsNullOrEmpty(mood))
                {
                    return mood;
                }

                var comment = FindCommFrame("MusicMatch_Mood");
                return comment != null ? comment.Content : string.Empty;
            }
        }

        public string OriginalFilename => GetTextFrameContent("TOFN");

        public string Preference
        {
            get
            {
                // An existing PREFERENCE TXXX frame wins even when empty, so the COMM fallback is
                // consulted only when that frame is absent; Situation and Tempo follow the same
                // rule.
                var txxx = FindTxxxFrame("PREFERENCE");
                if (txxx != null)
                {
                    return txxx.Content;
                }

                var comment = FindCommFrame("MusicMatch_Preference");
                return comment != null ? comment.Content : string.Empty;
            }
        }

        public string Publisher => GetTextFrameContent("TPUB");

        public string Situation
        {
            get
            {
                var txxx = FindTxxxFrame("SITUATION");
                if (txxx != null)
                {
                    return txxx.Content;
                }

                var comment = FindCommFrame("MusicMatch_Situation");
                return comment != null ? comment.Content : string.Empty;
            }
        }

        public string Studio => GetTextFrameContent("TSTU");

        public string Tempo
        {
            get
            {
                var txxx = FindTxxxFrame("TEMPO");
                if (txxx != null)
                {
                    return txxx.Content;
                }

                var comment = FindCommFrame("MusicMatch_Tempo");
                return comment != null ? comment.Content : string.Empty;
            }
        }

        public string OriginalTitle => GetTextFrameContent("TOAL");

        public string OriginalArtist => GetTextFrameContent("TOPE");

        public string ArtistUrl => GetWebFrameContent("WOAR");

        public string AudioFileUrl => GetWebFrameContent("WOAF");

        public string OriginalLyricist => GetTextFrameContent("TOLY");

        public string Language => GetTextFrameContent("TLAN");

        public string PartOfSeries
        {
            get
            {
                // The first description wins even when its content is empty.
                var txxx = FindTxxxFrame("PartOfSeries");
                if (txxx != null)
                {
                    return txxx.Content;
                }

                txxx = FindTxxxFrame("#Helium2 PartOfSeries");
                return txxx != null ? txxx.Content : string.Empty;
            }
        }

        public string Subtracks
        {
            get
            {
                var txxx = FindTxxxFrame("#Helium2 MixTag");
                return txxx != null ? txxx.Content : string.Empty;
            }
        }

        /// <summary>
        /// Each of these four properties parses TRCK or TPOS afresh, and -1 means the frame is
        /// absent.
        /// </summary>
        public int CurrentTrack => GetTrackNumber("TRCK").Current;

        public int TotalTracks => GetTrackNumber("TRCK").Total;

        public int CurrentCd => GetTrackNumber("TPOS").Current;

        public int TotalCds => GetTrackNumber("TPOS").Total;

        /// <summary>
        /// Ratings the list.
        /// </summary>
        /// <returns>The rating list.</returns>
        private List<Id3V2POPMFrame> RatingList()
        {
            // Every POPM-keyed frame is cast, so each must be an Id3V2POPMFrame.
            var list = from frame in _frameList where frame.Key == "POPM" select frame;
            var ratings = new List<Id3V2POPMFrame>();
            foreach (var frame in list)
            {
                ratings.Add((Id3V2POPMFrame)frame);
            }

            return ratings;
        }

        /// <summary>
        /// Gets the track's rating.
        /// </summary>
        /// <value>
        /// The rating for the track, from zero through five.
        /// </value>
        /// <remarks>
        /// * Some applications save and some saves only one rating per track.  This
        /// method first locates the rating from the default user (if there is
        /// one), and if not, most will return the first rating available if
        /// there is more than one, and some will return the last.
        /// 
        /// * ~250 saved with rating 250 is off by one; we round up when it is five
        /// and it should be four.
        /// 
        /// * Some apps use five of course.
        /// </remarks>
        public int Rating
        {
            get
            {
                // Choosing which user's rating to report is left to GetRatingFromList, using the
                // settings.
                return ValviDexHelpers.GetRatingFromList(_iimTagSettings, RatingList());
            }
        }

        /// <summary>
        /// Gets all the track's ratings.
        /// </summary>
        /// <value>
        /// The rating for the track, from zero through five.
        /// </value>
        /// <remarks>
        /// * Some applications save and some saves only one rating per track.  This
        /// method first locates the rating from the default user (if there is
        /// one), and if not, most will return the first rating available if
        /// there is more than one, and some will return the last.
        /// 
        /// * ~250 saved with rating 250 is off by one; we round up when it is five
        /// and it should be four.
        /// 
        /// * Some apps use five of course.
        /// </remarks>
        public IEnumerable<IId3V2POPMFrame> Ratings
        {
            get
            {
                // Returns a new list holding the same frame objects as the tag, so editing a frame
                // changes the tag.
                var allRatings = new List<Id3V2POPMFrame>();

                foreach (var frame in _frameList)
                {
                    if (frame.Key == "POPM")
                    {
                        allRatings.Add((Id3V2POPMFrame)frame);
                    }
                }

                return allRatings;
                
            }
        }

        public int Obscure
        {
            get
            {
                // The newer description is read first, and the legacy one only when the newer is
                // missing or empty; non-integer content gives 0.
                var content = string.Empty;
                var frame = FindTxxxFrame("Obscure");
                if (frame != null)
                {
                    content = frame.Content;
                }

                // TAG_CONVERT_1_5_TO 1.6
                if (content == string.Empty)
                {
                    frame = FindTxxxFrame("#Helium Obscure");
                    if (frame != null)
                    {
                        content = frame.Content;
                    }
                }

                if (content != string.Empty)
                {
                    if (int.TryParse(content, out var obscure))
                    {
                        return obscure;
                    }

                    return 0;
                }

                return 0;
            }
        }

        public ReleaseTypes ReleaseType
        {
            get
            {
                // TAG_CONVERT_1_5_TO 1.6
                var content = GetTxxxFrameContent("ReleaseType");

                if (string.IsNullOrEmpty(content))
                {
                    content = GetTxxxFrameContent("#Helium2 ReleaseType");
                }

                // RECYCLED
                if (string.IsNullOrEmpty(content))
                {
                    content = GetTxxxFrameContent("H2_RELEASE_TYPE");
                }

                if (int.TryParse(content, out var releaseType))
                {
                    // The byte cast keeps the low 8 bits, so "300" becomes 44.
                    return (ReleaseTypes)(byte)releaseType;
                }

                // last ditch chance for iTunes frames.
                var tCmpFrame = FindFrame("TCMP");
                // Without a numeric value, TCMP "1" still reports Compilation.
                if (tCmpFrame is Id3V2TextFrame frame && frame.Content == "1")
                {
                    return ReleaseTypes.Compilation;
                }

                return ReleaseTypes.NotSet;
            }
        }

        public TrackQuality Quality
        {
            get
            {
                // TAG_CONVERT_1_5_TO 1.6
                var comment = FindCommFrame("Songs-DB_Preference");
                // Returns NotSet when the frame is missing; otherwise the COMM text is mapped by
                // MapQuality.
                return comment != null ? Id3V2Helpers.MapQuality(comment.Content) : TrackQuality.NotSet;
            }
        }

        public string AlbumSubtitle => GetTextFrameContent("TSST");

        /// <summary>
        /// The raw TMED text passes through MapMedia before being returned.
        /// </summary>
        public string Media => Id3V2Helpers.MapMedia(GetTextFrameContent("TMED"));

        public string SoftwareSettings => GetTextFrameContent("TSSE");

        public string AlbumArtistSortOrder
        {
            get
            {
                // ★ Song Database uses a txxx and coerce album artist is set.
                var oneAsSet = GetTxxxFrameContent("#Helium Album Artist Sort Order");

                // ★ If not set, some iTunes files may still have it set in tso2
                return string.IsNullOrEmpty(oneAsSet) ? GetTextFrameContent("TSO2") : oneAsSet;
            }
        }

        /// <summary>
        /// Internals the get custom field.
        /// </summary>
        /// <param name="customKey">The custom key.</param>
        /// <param name="defaultKey">The default key.</param>
        /// <param name="fallbackKey">The fallback key.</param>
        /// <returns>The get custom field.</returns>
        /// <remarks>
        /// Custom fields are used by many apps to store song database and other values.  They are based
        /// on companies agreeing on an id for a COMM frame and within the confines of the frame to store
        /// the content and/or description.  The agreement isn't perfect, hence the need to check several different
        /// fields.
        /// </remarks>
        private string InternalGetCustomField(string customKey, string defaultKey, string fallbackKey)
        {
            // Lookup order is default TXXX, then custom-key COMM, then custom-key TXXX, then
            // fallback TXXX. With empty default and custom frames, a fallback "abc" is returned.
            var value = GetTxxxFrameContent(defaultKey);
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (!string.IsNullOrEmpty(customKey))
            {
                value = GetCommFrameContent(customKey);

                if (string.IsNullOrEmpty(value))
                {
                    value = GetTxxxFrameContent(customKey);
                }
            }

            if (string.IsNullOrEmpty(value))
            {
                value = GetTxxxFrameContent(fallbackKey);
            }

            return value;
        }

        /// <summary>
        /// With no mapper the custom key is empty, so only the default and fallback TXXX frames are
        /// consulted.
        /// </summary>
        public string CustomTagField1 => InternalGetCustomField(_customFieldMapper != null ? _customFieldMapper.CustomFieldMap1 : string.Empty, "#Helium Custom Field 1", "Songs-DB_Custom1");

        public string CustomTagField2 => InternalGetCustomField(_customFieldMapper != null ? _customFieldMapper.CustomFieldMap2 : string.Empty, "#Helium Custom Field 2", "Songs-DB_Custom2");

        public string CustomTagField3 => InternalGetCustomField(_customFieldMapper != null ? _customFieldMapper.CustomFieldMap3 : string.Empty, "#Helium Custom Field 3", "Songs-DB_Custom3");

        public string CustomTagField4 => InternalGetCustomField(_customFieldMapper != null ? _customFieldMapper.CustomFieldMap4 : string.Empty, "#Helium Custom Field 4", "Songs-DB_Custom4");

        public string CustomTagField5 => InternalGetCustomField(_customFieldMapper != null ? _customFieldMapper.CustomFieldMap5 : string.Empty, "#Helium Custom Field 5", "Songs-DB_Custom5");

        public string CustomTagField6 => InternalGetCustomField(_customFieldMapper != null ? _customFieldMapper.CustomFieldMap6 : string.Empty, "#Helium Custom Field 6", "Songs-DB_Custom6");

        public string CustomTagField7 => InternalGetCustomField(_customFieldMapper != null ? _customFieldMapper.CustomFieldMap7 : string.Empty, "#Helium Custom Field 7", "Songs-DB_Custom7");

        public string CustomTagField8 => InternalGetCustomField(_customFieldMapper != null ? _customFieldMapper.CustomFieldMap8 : string.Empty, "#Helium Custom Field 8", "Songs-DB_Custom8");

        public string CustomTagField9 => InternalGetCustomField(_customFieldMapper != null ? _customFieldMapper.CustomFieldMap9 : string.Empty, "#Helium Custom Field 9", "Songs-DB_Custom9");

        public string CustomTagField10 => InternalGetCustomField(_customFieldMapper != null ? _customFieldMapper.CustomFieldMap10 : string.Empty, "#Helium Custom Field 10", "Songs-DB_Custom10");

        public string InitialKey => GetTextFrameContent("TKEY");

        public string Albumversion => GetTxxxFrameContent("AlbumVersion");

        public string ContentGroupDescription => GetTextFrameContent("TIT1");

        public string CommercialUrl => GetWebFrameContent("WCOM");

        public string RadioStationUrl => GetWebFrameContent("WORS");

        public string PublisherUrl => GetWebFrameContent("WPUB");

        /// <summary>
        /// Null separators are shown as line breaks: "A\0B" reads as "A\r\nB"; SetInvolvedPeoples
        /// reverses this.
        /// </summary>
        public string InvolvedPeoples => GetTextFrameContent("TIPL").Replace("\0", "\r\n");

        public string MusicianCreditsList => GetTextFrameContent("TMCL").Replace("\0", "\r\n");

        public string Owner => GetTextFrameContent("TOWN");

        public string ProducedNotice => GetTextFrameContent("TPRO");

        public string CatalogNumber => GetCommFrameContent("Catalog Number");

        public string MultipleArtists => GetTxxxFrameContent("#Helium Multiple Artists");

        public string Puid => GetTxxxFrameContent("MusicIP PUID");

        public string MusicBrainzArtistId => GetTxxxFrameContent("MusicBrainz Artist Id");

        public string MusicBrainzAlbumId => GetTxxxFrameContent("MusicBrainz Album Id");

        public string DiscogsReleaseId => GetTxxxFrameContent("Discogs Release Id");

        public string DiscogsArtistId => GetTxxxFrameContent("Discogs Artist Id");

        public string CdSubtitle => GetTxxxFrameContent("CD Subtitle");

        public string MusicBrainzRecordingId => GetTxxxFrameContent("MusicBrainz Recording Id");

        public string AcoustIdFingerprint => GetTxxxFrameContent("Acoustid Fingerprint");

        public string AcoustId => GetTxxxFrameContent("Acoustid Id");

        public string AccurateRipId => GetTxxxFrameContent("AccurateRipDiscID");

        public List<ImPictureFrame> Pictures
        {
            get
            {
                var pictures = new List<ImPictureFrame>();
                // Each APIC frame is mapped to a new ImPictureFrame on every call.
                foreach (var frame in _frameList.Where(k => k.Key == "APIC"))
                {
                    var pictureFrame = ((Id3V2APICFrame)frame).MapToImPictureFrame();
                    pictures.Add(pictureFrame);
                }

                return pictures;
            }
        }

        public ImDate OriginalRecordingDate => GetDate("TDOR");

        public ImDate RecordingDate
        {
            get
            {
                // TYER is the fallback for version 2.3 keys, which the list holds after a version
                // 2.3 save or RemoveTdrcAndKeepTyer.
                var content = GetTextFrameContent("TDRC");

                if (string.IsNullOrEmpty(content))
                {
                    content = GetTextFrameContent("TYER");
                }

                var date = new ImDate();
                date.Populate(content);

                return date;
            }
        }

        public ImDate TaggingTime => GetDate("TDTG");

        public ImDate ReleaseDate
        {
            get
            {
                var date = GetDate("TDRL");

                // The TXXX release date is used only when TDRL gives no positive year and the TXXX
                // date does; otherwise the TDRL result is returned.
                if (date.Year <= 0)
                {
                    var releaseDateFrame = FindTxxxFrame("release date");

                    if (releaseDateFrame != null)
                    {
                        ImDate txxxDate = new ImDate();

                        txxxDate.Populate(releaseDateFrame.Content);
                        if (txxxDate.Year > 0)
                        {
                            return txxxDate;
                        }
                    }
                }

                return date;
            }
        }

        /// <summary>
        /// Sets the text content to the specified ID3v2 frame.
        /// </summary>
        /// <param name="key">The 4 character frame key to set, if found.</param>
        /// <param name="content">The content to set.</param>
        /// <remarks>
        /// This method will create a new frame if the requested frame is not found.
        /// </remarks>
        private void SetTextContent(string key, string content)
        {
            // Only the first frame with the key is updated. Empty or null content is stored in a
            // frame rather than removing it.
            var frame = _frameList.FirstOrDefault(k => k.Key == key);

            if (frame != null)
            {
                ((Id3V2TextFrame)frame).Content = content;
                return;
            }

            _frameList.Add(new Id3V2TextFrame(key) { Content = content });
        }

        private void SetWebContent(string key, string content)
        {
            // Updates the first frame with the key, or appends a new web frame.
            var frame = _frameList.FirstOrDefault(k => k.Key == key);

            if (frame != null)
            {
                ((Id3V2WebFrame)frame).Url = content;
                return;
            }

            _frameList.Add(new Id3V2WebFrame(key) { Url = content });
        }

        private void SetTxxxContent(string key, string content)
        {
            // The lookup ignores case, so an existing frame is updated in place and keeps its own
            // description's casing.
            var frame = FindTxxxFrame(key);

            if (frame != null)
            {
                frame.Content = content;
                return;
            }

            frame = new Id3V2TXXXWXXXFrame("TXXX")
            {
                Description = key,
                Content = content
            };

            _frameList.Add(frame);
        }

        /// <summary>
        /// Converts the specified "comment" into a COMM frame and saves or expands an existing one - if found.
        /// </summary>
        /// <param name="key">The description to look for.</param>
        /// <param name="content">The comment to save.</param>
        private void SetCommContent(string key, string content)
        {
            // A newly made COMM frame gets no language here, unlike the one
            // ApplyHeliumRatingToMmjbFrame builds.
            var frame = FindCommFrame(key);

            if (frame != null)
            {
                frame.Content = content;
                return;
            }

            frame = new Id3V2COMMFrame("COMM")
            {
                Description = key,
                Content = content
            };

            _frameList.Add(frame);
        }

        public void SetArtist(string artist)
        {
            SetTextContent("TPE1", artist);
        }

        public void SetTitle(string title)
        {
            SetTextContent("TIT2", title);
        }

        public void SetAlbum(string album)
        {
            SetTextContent("TALB", album);
        }

        public void SetComment(string comment)
        {
            // The empty description addresses the main comment, matching the Comment getter.
            SetCommContent(string.Empty, comment);
        }

        public void SetGenre(string genre)
        {
            SetTextContent("TCON", genre);
        }

        public void SetIsrc(string isrc)
        {
            SetTextContent("TSRC", isrc);
        }

        public void SetLyrics(string lyrics)
        {
            // All USLT frames are replaced by one new frame, even when lyrics is empty.
            _frameList.RemoveAll(k => k.Key == "USLT");
            var frame = new Id3V2USLTFrame("USLT") { Content = lyrics };
            _frameList.Add(frame);
        }

        public void SetSubtitle(string subtitle)
        {
            SetTextContent("TIT3", subtitle);
        }

        public void SetAlbumArtist(string albumArtist)
        {
            // The AlbumArtist TXXX frame is created if needed; the "Album Artist" frame is updated
            // only if it already exists, and TPE2 is not touched.
            SetTxxxContent("AlbumArtist", albumArtist);

            var frame = FindTxxxFrame("Album Artist");
            if (frame != null)
            {
                frame.Content = albumArtist;
            }
        }

        public void SetRemix(string remix)
        {
            SetTextContent("TPE4", remix);
        }

        public void SetArtistSortOrder(string artistSortOrder)
        {
            SetTextContent("TSOP", artistSortOrder);
        }

        public void SetAlbumSortOrder(string albumSortOrder)
        {
            SetTextContent("TSOA", albumSortOrder);
        }

        public void SetTitleSortOrder(string titleSortOrder)
        {
            SetTextContent("TSOT", titleSortOrder);
        }

        public void SetBandOrchestra(string bandOrchestra)
        {
            SetTextContent("TPE2", bandOrchestra);
        }

        public void SetBiography(string biography)
        {
            SetCommContent("MusicMatch_Bio", biography);
        }

        public void SetBpm(string bpm)
        {
            // With SaveBpmAsInt, text parsed under the current culture is truncated, so "120.7"
            // becomes "120"; text that fails to parse is stored as given.
            if (_iimTagSettings.SaveBpmAsInt)
            {
                if (float.TryParse(bpm, out var bpmValue))
                {
                    bpm = ((int)Math.Truncate(bpmValue)).ToString();
                }
            }
            else
            {
                // Otherwise the current culture's decimal separator becomes a dot, so "98,5" under
                // a comma culture is stored as "98.5".
                bpm = bpm.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
            }

            SetTextContent("TBPM", bpm);
        }

        public void SetComposer(string composer)
        {
            SetTextContent("TCOM", composer);
        }

        public void SetConductor(string conductor)
        {
            SetTextContent("TPE3", conductor);
        }

        public void SetCopyright(string copyright)
        {
            SetTextContent("TCOP", copyright);
        }

        public void SetEncodedBy(string encodedBy)
        {
            SetTextContent("TENC", encodedBy);
        }

        public void SetLyricist(string lyricist)
        {
            SetTextContent("TEXT", lyricist);
        }

        public void SetMood(string mood)
        {
            // Writes TMOO, which the Mood getter prefers over the MMJB mood COMM frame.
            SetTextContent("TMOO", mood);
        }

        public void SetOriginalFilename(string originalFilename)
        {
            SetTextContent("TOFN", originalFilename);
        }

        public void SetPreference(string preference)
        {
            // Writes the TXXX frame that the Preference getter checks before the MMJB COMM frame.
            SetTxxxContent("PREFERENCE", preference);
        }

        public void SetPublisher(string publisher)
        {
            SetTextContent("TPUB", publisher);
        }

        public void SetSituation(string situation)
        {
            SetTxxxContent("SITUATION", situation);
        }

        public void SetStudio(string studio)
        {
            SetTextContent("TSTU", studio);
        }

        public void SetTempo(string tempo)
        {
            SetTxxxContent("TEMPO", tempo);
        }

        /// <summary>
        /// Kept in the TXXX frame "TEMPERATURE" as text with two decimals and the invariant
        /// culture; absent or unparseable text reads 0, and 0 is stored as no frame.
        /// </summary>
        public float Temperature =>
            float.TryParse(GetTxxxFrameContent("TEMPERATURE"), NumberStyles.Float, CultureInfo.InvariantCulture, out var temperature)
                ? temperature
                : 0f;

        public void SetTemperature(float temperature)
        {
            SetTxxxContent("TEMPERATURE", temperature == 0f ? string.Empty : temperature.ToString("F2", CultureInfo.InvariantCulture));
        }

        public void DeleteTemperatureFrame()
        {
            // Only the first frame with this description is removed.
            var frame = FindTxxxFrame("TEMPERATURE");
            if (frame != null)
            {
                _frameList.Remove(frame);
            }
        }

        public void DeletePlayCounterFrame()
        {
            // Removes every PCNT frame, not just the first.
            _frameList.RemoveAll(k => k.Key == "PCNT");
        }

        public void SetOriginalTitle(string originalTitle)
        {
            SetTextContent("TOAL", originalTitle);
        }

        public void SetOriginalArtist(string originalArtist)
        {
            SetTextContent("TOPE", originalArtist);
        }

        public void SetArtistUrl(string artistUrl)
        {
            SetWebContent("WOAR", artistUrl);
        }

        public void SetAudioFileUrl(string audioFileUrl)
        {
            SetWebContent("WOAF", audioFileUrl);
        }

        public void SetOriginalLyricist(string originalLyricist)
        {
            SetTextContent("TOLY", originalLyricist);
        }

        public void SetLanguage(string language)
        {
            SetTextContent("TLAN", language);
        }

        public void SetPartOfSeries(string partOfSeries)
        {
            SetTxxxContent("PartOfSeries", partOfSeries);
        }

        public void SetSubtracks(string subtracks)
        {
            // Null or empty removes the first matching frame instead of storing an empty value.
            if (string.IsNullOrEmpty(subtracks))
            {
                var txxx = FindTxxxFrame("#Helium2 MixTag");
                if (txxx != null)
                {
                    _frameList.Remove(txxx);
                }

                return;
            }

            SetTxxxContent("#Helium2 MixTag", subtracks);
        }

        public void SetTrack(ImTrackNumber track)
        {
            // The text format of the track number is chosen by ContentAsString using the settings.
            SetTextContent("TRCK", track.ContentAsString(_iimTagSettings));
        }

        public void SetCd(ImTrackNumber cd)
        {
            SetTextContent("TPOS", cd.ContentAsString(_iimTagSettings));
        }

        /// <summary>
        /// Deletes any legacy Helium TXXX rating, which overrides the POPM rating if found.
        /// </summary>
        private void DeleteHeliumTxxxRating()
        {
            var txxx = FindTxxxFrame("#Helium Rating");
            if (txxx != null)
            {
                _frameList.Remove(txxx);
            }
        }

        /// <summary>
        /// Sets the track rating.
        /// </summary>
        /// <param name="rating">The rating to set.</param>
        /// <remarks>
        /// Most applications appear to only hold a single POPM frame (in our case an Id3V2POPMFrame) for some reason, but
        /// WMP, iTunes and a few others may have multiple ratings per person.  We add if necessary, and depending
        /// on the users settings, we either update the POPM for the derived user, the default user, or the active user.
        /// The Helium rating will no longer be saved going forward, and any existing Helium rating is deleted.
        ///
        /// ** In the past we simply set 'Default' as the POPM e-mail.
        /// </remarks>
        public void SetRating(int rating)
        {
            // get a list of our current ratings for this track.
            var ratings = RatingList();
            // With no POPM frames, one is created for the forced user, the default user or the
            // active user, falling back to "Default" when there are no settings or no user
            // manager.
            if (ratings.Count == 0)
            {
                // there is no popm/rating so we need to add one - but to which user?
                var popm = new Id3V2POPMFrame("POPM");

                // set who this frame belongs to - could be any user that wants to rate the track.
                if (_iimTagSettings != null)
                {
                    if (_iimTagSettings.ForceRatingUserId != -1)
                    {
                        if (_iimTagSettings.UserManager != null)
                        {
                            popm.EMail = _iimTagSettings.UserManager.GetUserById(_iimTagSettings.ForceRatingUserId).UserName;
                        }
                        else
                        {
                            popm.EMail = "Default";
                        }
                    }
                    else
                    {
                        popm.EMail = _iimTagSettings.IsDefaultUser ? "Default" : _iimTagSettings.ActiveUserName;
                    }
                }
                else
                {
                    // default to first user
                    popm.EMail = "Default";
                }

                // Negative ratings are stored as 0; the byte cast keeps the low 8 bits, so 300
                // would become 44.
                if (rating < 0)
                {
                    popm.Rating = 0;
                }
                else
                {
                    popm.Rating = (byte)rating;
                }

                _frameList.Add(popm);
            }
            else
            {
                // user should only have a single value.
                Id3V2POPMFrame popm = null;

                // With existing ratings, the frame is picked by forced user name, by the first
                // rating for the default user, or by active user name; a miss falls back to the
                // first rating.
                if (_iimTagSettings != null)
                {
                    if (_iimTagSettings.ForceRatingUserId != -1)
                    {
                        // might we be in a loop somewhere?
                        var user = _iimTagSettings.UserManager?.GetUserById(_iimTagSettings.ForceRatingUserId);
                        if (user != null)
                        {
                            popm = ratings.FirstOrDefault(k => k.EMail == user.UserName);
                        }
                    }
                    else if (_iimTagSettings.IsDefaultUser)
                    {
                        // Find the user that corresponds to the default user and lets set the rating for the default user.
                        // First lets see if we a rating for a user other than the default user
                        popm = ratings.FirstOrDefault();
                        
                        // there are no ratings for the default user.
                        if (popm == null)
                        {
                            // check for mappings for the default user
                            foreach (var mapping in _iimTagSettings.UserManager.GetDefaultUser().Mappings)
                            {
                                popm = ratings.FirstOrDefault(k => k.EMail == mapping);
                                
                                if (popm != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // not the default user, so try to match on the active user.
                        popm = ratings.FirstOrDefault(k => k.EMail == _iimTagSettings.ActiveUserName);
                    }

                    // not found - default to the first user.  Applications that use MM/WMP, etc do not always handle this.
                    if (popm == null)
                    {
                        popm = ratings.FirstOrDefault();
                    }
                }
                else
                {
                    // default to the first user.
                    popm = ratings.FirstOrDefault();
                }

                // found a value, so set it.
                if (popm != null)
                {
                    if (rating < 0)
                    {
                        popm.Rating = 0;
                    }
                    else
                    {
                        popm.Rating = (byte)rating;
                    }
                }
                else
                {
                    // didn't find it. need to add a new popm.
                    popm = new Id3V2POPMFrame("POPM");

                    if (_iimTagSettings != null)
                    {
                        // lets see if we need a mapping - if the rating id was set by the user, just set it.
                        if (_iimTagSettings.ForceRatingUserId != -1)
                        {
                            var user = _iimTagSettings.UserManager.GetUserByIndex(_iimTagSettings.UserManager.GetUserIndexByUserId(_iimTagSettings.ForceRatingUserId));
                            popm.EMail = user.UserName;
                        }
                        else
                        {
                            popm.EMail = _iimTagSettings.ActiveUserName;
                        }
                    }
                    else
                    {
                        // set a sane default user.
                        popm.EMail = "Default";
                    }

                    if (rating < 0)
                    {
                        popm.Rating = 0;
                    }
                    else
                    {
                        popm.Rating = (byte)rating;
                    }

                    _frameList.Add(popm);
                }
            }

            // clean up if legacy helium frame ever existed.
            DeleteHeliumTxxxRating();

            // ★ possible cleanup
            //   there appears to be a bug (incorrect coercing of the rating) that was sometimes writing a comment
            //   for windows ratings sometimes, e.g., nothing.  this cleans that up - if the MMJB comment is
            //   nothing or one of the standard values, and rating is now zero, delete the comment to remove the
            //   ambiguity.
            if (rating == 0)
            {
                var commFrame = FindCommFrame("MusicMatch_Preference");
                if (commFrame != null)
                {
                    // The compare ignores case via ToUpper, and only these six standard words
                    // cause the preference COMM frame to be removed.
                    var preferenceToCheck = commFrame.Content.ToUpper();

                    var shouldRemove = false;
                    if (preferenceToCheck == "EXCELLENT" ||
                        preferenceToCheck == "VERY GOOD" ||
                        preferenceToCheck == "GOOD" ||
                        preferenceToCheck == "FAIR" ||
                        preferenceToCheck == "POOR" ||
                        preferenceToCheck == "BAD TASTE")
                    {
                        shouldRemove = true;
                    }

                    if (shouldRemove)
                    {
                        _frameList.Remove(commFrame);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the rating from the first of the given ratings.
        /// </summary>
        /// <param name="ratings">Rating the user.</param>
        public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
        {
            // Only the first element's rating is applied; null or an empty sequence leaves the tag
            // unchanged.
            if (ratings != null && ratings.Any())
            {
                SetRating(ratings.First().Rating);
            }
        }

        public void SetObscure(int obscure)
        {
            // Always writes a frame; 0 is stored as "0".
            SetTxxxContent("Obscure", obscure.ToString());
        }

        public void SetReleaseType(ReleaseTypes releaseType)
        {
            // Stores the enum's number as text, which the ReleaseType getter parses back; NotSet
            // is written as its number too.
            SetTxxxContent("ReleaseType", ((int)releaseType).ToString());
        }

        public void SetQuality(TrackQuality quality)
        {
            // TAG_CONVERT_1_5_TO 1.6
            SetCommContent("Songs-DB_Preference", ValviDexHelpers.RemapQuality(quality));
        }

        public void SetAlbumSubtitle(string albumSubtitle)
        {
            SetTextContent("TSST", albumSubtitle);
        }

        public void SetMedia(string media)
        {
            SetTextContent("TMED", media);
        }

        public void SetSoftwareSettings(string softwareSettings)
        {
            SetTextContent("TSSE", softwareSettings);
        }

        public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
        {
            SetTxxxContent("#Helium Album Artist Sort Order", albumArtistSortOrder);
        }

        /// <summary>
        /// Internals the set custom field.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="defaultKey">The default key.</param>
        /// <param name="customKey">The custom key.</param>
        /// <remarks>
        /// We make a little coercion on custom fields.  The default key will be our TXXX frame.  In
        /// addition, if we have a custom key, we will try to find a matching key in a COMM frame and if
        /// not found a TXXX frame and expand it.  This is how we try to solve the frame agreement troubles.
        /// </remarks>
        private void InternalSetCustomField(string value, string defaultKey, string customKey)
        {
            // The default TXXX frame is always written. With a mapper and a custom key, an
            // existing custom COMM frame is updated and the custom TXXX frame is created or
            // updated.
            SetTxxxContent(defaultKey, value);

            if (_customFieldMapper != null && !string.IsNullOrEmpty(customKey))
            {
                var comment = FindCommFrame(customKey);
                if (comment != null)
                {
                    comment.Content = value;
                }

                SetTxxxContent(customKey, value);
            }
        }

        public void SetCustomTagField1(string customTagField1)
        {
            // With no mapper the custom key is empty, so only the default TXXX frame is written.
            InternalSetCustomField(customTagField1, "#Helium Custom Field 1", _customFieldMapper != null ? _customFieldMapper.CustomFieldMap1 : string.Empty);
        }

        public void SetCustomTagField2(string customTagField2)
        {
            InternalSetCustomField(customTagField2, "#Helium Custom Field 2", _customFieldMapper != null ? _customFieldMapper.CustomFieldMap2 : string.Empty);
        }

        public void SetCustomTagField3(string customTagField3)
        {
            InternalSetCustomField(customTagField3, "#Helium Custom Field 3", _customFieldMapper != null ? _customFieldMapper.CustomFieldMap3 : string.Empty);
        }

        public void SetCustomTagField4(string customTagField4)
        {
            InternalSetCustomField(customTagField4, "#Helium Custom Field 4", _customFieldMapper != null ? _customFieldMapper.CustomFieldMap4 : string.Empty);
        }

        public void SetCustomTagField5(string customTagField5)
        {
            InternalSetCustomField(customTagField5, "#Helium Custom Field 5", _customFieldMapper != null ? _customFieldMapper.CustomFieldMap5 : string.Empty);
        }

        public void SetCustomTagField6(string customTagField6)
        {
            InternalSetCustomField(customTagField6, "#Helium Custom Field 6", _customFieldMapper != null ? _customFieldMapper.CustomFieldMap6 : string.Empty);
        }

        public void SetCustomTagField7(string customTagField7)
        {
            InternalSetCustomField(customTagField7, "#Helium Custom Field 7", _customFieldMapper != null ? _customFieldMapper.CustomFieldMap7 : string.Empty);
        }

        public void SetCustomTagField8(string customTagField8)
        {
            InternalSetCustomField(customTagField8, "#Helium Custom Field 8", _customFieldMapper != null ? _customFieldMapper.CustomFieldMap8 : string.Empty);
        }

        public void SetCustomTagField9(string customTagField9)
        {
            InternalSetCustomField(customTagField9, "#Helium Custom Field 9", _customFieldMapper != null ? _customFieldMapper.CustomFieldMap9 : string.Empty);
        }

        public void SetCustomTagField10(string customTagField10)
        {
            InternalSetCustomField(customTagField10, "#Helium Custom Field 10", _customFieldMapper != null ? _customFieldMapper.CustomFieldMap10 : string.Empty);
        }

        public void SetInitialKey(string initialKey)
        {
            SetTextContent("TKEY", initialKey);
        }

        public void SetAlbumversion(string albumversion)
        {
            SetTxxxContent("AlbumVersion", albumversion);
        }

        public void SetContentGroupDescription(string contentGroupDescription)
        {
            SetTextContent("TIT1", contentGroupDescription);
        }

        public void SetCommercialUrl(string commercialUrl)
        {
            SetWebContent("WCOM", commercialUrl);
        }

        public void SetRadioStationUrl(string radioStationUrl)
        {
            SetWebContent("WORS", radioStationUrl);
        }

        public void SetPublisherUrl(string publisherUrl)
        {
            SetWebContent("WPUB", publisherUrl);
        }

        /// <summary>
        /// <para>
        /// These tags are new
        /// </para>
        /// </summary>
        public void SetInvolvedPeoples(string involvedPeoples)
        {
            // Null leaves TIPL untouched. Only "\r\n" pairs become null separators; a bare "\n" is
            // kept as is.
            if (involvedPeoples == null)
            {
                return;
            }

            SetTextContent("TIPL", involvedPeoples.Replace("\r\n", "\0"));
        }

        public void SetMusicianCreditsList(string musicianCreditsList)
        {
            // Same conversion as SetInvolvedPeoples, applied to TMCL.
            if (musicianCreditsList == null)
            {
                return;
            }

            SetTextContent("TMCL", musicianCreditsList.Replace("\r\n", "\0"));
        }

        public void SetOwner(string owner)
        {
            SetTextContent("TOWN", owner);
        }

        public void SetProducedNotice(string producedNotice)
        {
            SetTextContent("TPRO", producedNotice);
        }

        public void SetCatalogNumber(string catalogNumber)
        {
            SetCommContent("Catalog Number", catalogNumber);
        }

        public void SetMultipleArtists(string multipleArtists)
        {
            SetTxxxContent("#Helium Multiple Artists", multipleArtists);
        }

        /// <summary>
        /// Sets the original date with existing frame.
        /// </summary>
        /// <param name="originalRecordingDate">Date value.</param>
        public void SetOriginalRecordingDate(ImDate originalRecordingDate)
        {
            var content = GetTextFrameContent("TDOR");

            if (!string.IsNullOrEmpty(content))
            {
                ImDate d = new ImDate();
                d.Populate(content);
                originalRecordingDate.Assign(originalRecordingDate.Year, originalRecordingDate.Month, originalRecordingDate.Day);
            }

            // The stored text is whatever GetDateTimeStringForSave produces for the given date.
            SetTextContent("TDOR", ValviDexHelpers.GetDateTimeStringForSave(originalRecordingDate));
        }

        /// <summary>
        /// Sets the recording date with existing frame.
        /// </summary>
        /// <param name="recordingDate">Date value.</param>
        public void SetRecordingDate(ImDate recordingDate)
        {
            var content = GetTextFrameContent("TDRC");

            if (!string.IsNullOrEmpty(content))
            {
                ImDate d = new ImDate();
                d.Populate(content);
                recordingDate.Assign(recordingDate.Year, recordingDate.Month, recordingDate.Day);
            }

            // An existing TYER frame gets the same text, so version 2.3 and version 2.4 keys
            // agree; TYER is not created when missing.
            SetTextContent("TDRC", ValviDexHelpers.GetDateTimeStringForSave(recordingDate));

            var tyerFrame = FindFrame("TYER");
            if (tyerFrame != null && tyerFrame is Id3V2TextFrame tyerTextFrame)
            {
                tyerTextFrame.Content = ValviDexHelpers.GetDateTimeStringForSave(recordingDate);
            }
        }

        public void SetTaggingTime(ImDate taggingTime)
        {
            // TDTG is created if needed; SaveToStream blanks it when writing version 2.3.
            SetTextContent("TDTG", ValviDexHelpers.GetDateTimeStringForSave(taggingTime));
        }

        /// <summary>
        /// Sets the release date with existing frame.
        /// </summary>
        /// <param name="releaseDate">Date value.</param>
        public void SetReleaseDate(ImDate releaseDate)
        {
            var content = GetTextFrameContent("TDRL");

            if (!string.IsNullOrEmpty(content))
            {
                ImDate d = new ImDate();
                d.Populate(content);

                releaseDate.Assign(releaseDate.Year, releaseDate.Month, releaseDate.Day);
            }

            // TDRL is created if needed; ConvertRecYearToRelYear will not overwrite it afterwards.
            SetTextContent("TDRL", ValviDexHelpers.GetDateTimeStringForSave(releaseDate));
        }

        public void SetPuid(string puid)
        {
            SetTxxxContent("MusicIP PUID", puid);
        }

        public void SetMusicBrainzArtistId(string musicBrainzArtistId)
        {
            SetTxxxContent("MusicBrainz Artist Id", musicBrainzArtistId);
        }

        public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
        {
            SetTxxxContent("MusicBrainz Album Id", musicBrainzAlbumId);
        }

        public void SetDiscogsReleaseId(string id)
        {
            SetTxxxContent("Discogs Release Id", id);
        }

        public void SetDiscogsArtistId(string id)
        {
            SetTxxxContent("Discogs Artist Id", id);
        }

        public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
        {
            SetTxxxContent("MusicBrainz Recording Id", musicBrainzRecordingId);
        }

        public void SetAcoustIdFingerprint(string acoustIdFingerprint)
        {
            SetTxxxContent("Acoustid Fingerprint", acoustIdFingerprint);
        }

        public void SetAcoustId(string acoustId)
        {
            SetTxxxContent("Acoustid Id", acoustId);
        }

        public void SetCdSubtitle(string cdSubtitle)
        {
            SetTxxxContent("CD Subtitle", cdSubtitle);
        }

        public void SetAccurateRipId(string accurateRipId)
        {
            SetTxxxContent("AccurateRipDiscID", accurateRipId);
        }

        public void SetPictures(List<ImPictureFrame> pictures)
        {
            // clear any existing pictures
            _frameList.RemoveAll(k => k.Key == "APIC");

            if (pictures == null)
            {
                return;
            }

            foreach (var picture in pictures)
            {
                // A picture that fails to map is left out, and the remaining pictures are still
                // added.
                try
                {
                    var frame = new Id3V2APICFrame("APIC");
                    frame.MapFromImPicture(picture);
                    _frameList.Add(frame);
                }
                catch
                {
                    // for now, ignore.
                }
            }
        }

        public uint PlayCounter
        {
            get
            {
                // Reads only the first PCNT frame; 0 means no frame.
                var pcnt = _frameList.FirstOrDefault(k => k.Key == "PCNT");
                if (pcnt != null)
                {
                    return ((Id3V2PCNTFrame)pcnt).Counter;
                }

                return 0;
            }
        }

        public void SetPlayCounter(int value)
        {
            var pcnt = _frameList.FirstOrDefault(k => k.Key == "PCNT");

            // The int is cast to uint, so in the default unchecked context -1 is stored as
            // 4294967295.
            if (pcnt != null)
            {
                ((Id3V2PCNTFrame)pcnt).Counter = (uint)value;
                return;
            }

            pcnt = new Id3V2PCNTFrame(new Id3V2FrameHeader {Key = "PCNT"}, string.Empty);
            ((Id3V2PCNTFrame)pcnt).Counter = (uint)value;
            _frameList.Add(pcnt);
        }

        /// <summary>
        /// Gets formatted contents of each frame for display.
        /// </summary>
        /// <value>
        /// The frames.
        /// </value>
        public List<PlainTagFrame> Frames
        {
            get
            {
                var list = new List<PlainTagFrame>();

                // The order of the type tests decides which format a frame gets, and frames
                // matching none of these types are left out of the list.
                foreach (var frame in _frameList)
                {
                    if (frame is Id3V2APICFrame apic)
                    {
                        // Picture data is not shown, only the description, picture type and frame
                        // size.
                        var content = $"Description: {apic.Description}, Type:{apic.PictureType}, Size: {apic.FrameSize}";
                        list.Add(new PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2COMMFrame comm)
                    {
                        var content = "Description: " + comm.Description + ", Content: " + comm.Content;
                        list.Add(new PlainTagFrame(comm.Key, content, false));
                    }
                    else if (frame is Id3V2PCNTFrame pcnt)
                    {
                        var content = $"Counter: {pcnt.Counter}";
                        list.Add(new PlainTagFrame(pcnt.Key, content, false));
                    }
                    else if (frame is Id3V2POPMFrame popm)
                    {
                        var content = $"E-mail: {popm.EMail}, Rating: {popm.Rating}";
                        list.Add(new PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2TextFrame tframe)
                    {
                        list.Add(new PlainTagFrame(frame.Key, tframe.Content, false));
                    }
                    else if (frame is Id3V2TXXXWXXXFrame txxx)
                    {
                        var content = "Description: " + txxx.Description + ", Content: " + txxx.Content;
                        list.Add(new PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2UndefinedFrame undefined)
                    {
                        var content = $"Size: {undefined.FrameSize}";
                        list.Add(new PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2USLTFrame uslt)
                    {
                        var content = $"Description: {uslt.Description}, Content: {uslt.Content}, Language: {uslt.Language}";
                        list.Add(new PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2WebFrame web)
                    {
                        var content = web.Url;
                        list.Add(new PlainTagFrame(frame.Key, content, false));
                    }
                }

                return list;
            }
        }

        public void AdjustAlbumArtistForCompatibleMode()
        {
            // Acts only when an AlbumArtist TXXX frame exists. The first TPE2 is removed and a new
            // TPE2 with the TXXX content is appended at the end of the list.
            var tpe2V4 = _frameList.FirstOrDefault(k => k.Key == "TPE2");
            var albumArtistXXX = FindTxxxFrame("AlbumArtist");

            if (albumArtistXXX != null)
            {
                if (tpe2V4 != null)
                {
                    _frameList.Remove(tpe2V4);
                }

                var textFrame = new Id3V2TextFrame("TPE2");
                textFrame.SetContent(albumArtistXXX.Content);
                _frameList.Add(textFrame);
            }
        }

        public void RemoveTdrcAndKeepTyer()
        {
            // Reverses the load-time TYER to TDRC conversion. A lone TDRC is renamed TYER; when
            // both exist, TYER takes TDRC's content and TDRC is removed.
            var tYerFrame = _frameList.FirstOrDefault(k => k.Key == "TYER");
            var tdRcFrame = _frameList.FirstOrDefault(k => k.Key == "TDRC");

            if (tYerFrame == null && tdRcFrame != null)
            {
                // need to convert - easy conversion, since we just need to convert the key. Keep content.
                tdRcFrame.Key = "TYER";
            }
            else if (tYerFrame != null && tdRcFrame != null)
            {
                // copy content
                var tyerAsText = (Id3V2TextFrame)tYerFrame;
                var tdrcAsText = (Id3V2TextFrame)tdRcFrame;

                tyerAsText.Content = tdrcAsText.Content;

                // now get rid of TDRC
                _frameList.Remove(tdRcFrame);
            }
        }
    }
}
