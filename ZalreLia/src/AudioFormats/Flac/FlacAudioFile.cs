/*
 * Parses the FLAC stream header and walks the metadata block chain. It derives sample rate,
 * channels, bits per sample, duration and bitrate from STREAMINFO, and records block offsets,
 * sizes and copies of APPLICATION and SEEKTABLE bodies. That load state drives saving. SaveTag
 * overwrites the metadata area in place through SaveTagUseExistingPadding when the new tag fits,
 * there is exactly one padding block and there are no unknown or cue sheet blocks; otherwise it
 * builds a temporary file and swaps it in. LoadFromStream must run on the same file before
 * SaveTag, ClearTags or RemovePictures, since they use the sizes and offsets it stored.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.ID3v2;
using ZalreLia.TagFormats.Vorbis;

namespace ZalreLia.AudioFormats.Flac
{
    public class FlacAudioFile : IAudioFile
    {
        #region fields
        private readonly IIMTagSettings _iimTagSettings;
        /// <summary>
        /// Body size in bytes of the padding block that the full rewrite writes after the tag.
        /// </summary>
        private const int PADDING_SIZE = 4096;
        private int _numberOfUnknownBlocks;
        private bool _hasUnknownBlocks;
        private long _rawDataStart;
        /// <summary>
        /// -1 until the first VORBIS_COMMENT block is seen; after that, the position just past that
        /// block's header.
        /// </summary>
        private long _vorbisCommentsOffset;
        private bool _exists;
        private byte _channels;
        private int _sampleRate;
        private int _bitsPerSample;
        private long _samples;
        private long _duration;
        private int _bitrate;
        private long _fileSize;
        private readonly List<long> _pictureOffsets;
        private readonly List<long> _paddingOffsets;

        private string? _filename;
        private long _fileTime;

        /// <summary>
        /// _paddingSize totals padding bodies without their 4-byte headers. _originalTagSize totals
        /// picture, vorbis comment, seek table, application and cue sheet blocks including their
        /// headers; the save paths add 4 to the sum for one padding header.
        /// </summary>
        private long _paddingSize;
        private long _originalTagSize;

        /// <summary>
        /// The seek table and application sizes include the 4-byte header and add up over blocks.
        /// The cue sheet size is the body only and keeps just the last cue sheet seen.
        /// </summary>
        private int _seekTableSize;
        private int _appDataSize;
        private int _cueSheetSize;


        /// <summary>
        /// One entry per metadata block after STREAMINFO, in file order; Offset is the position
        /// just past that block's header.
        /// </summary>
        private readonly List<FrameHelper> _frameTypeList;
        /// <summary>
        /// Bodies of APPLICATION and SEEKTABLE blocks, kept so the in-place save can write them
        /// back unchanged.
        /// </summary>
        private readonly List<AppDataFrame> _appdataFrames;
        private readonly List<AppDataFrame> _seektableFrames;

        #endregion

        #region construction

        /// <summary>
        /// The FlacAudioFile class implements the IAudioFile interface. It's a read and predominantly
        /// write class to provide support for FLAC audio files.
        /// </summary>
        /// <param name="iimTagSettings"></param>
        public FlacAudioFile(IIMTagSettings iimTagSettings)
        {
            _iimTagSettings = iimTagSettings;
            _pictureOffsets = new List<long>();
            _paddingOffsets = new List<long>();
            _frameTypeList = new List<FrameHelper>();
            _appdataFrames = new List<AppDataFrame>();
            _seektableFrames = new List<AppDataFrame>();
        }

        #endregion

        #region Helper classes

        public class FrameHelper
        {
            public int FrameType { get; set; }
            public int Offset { get; set; }
            public int Size { get; set; }
        }

        public class AppDataFrame
        {
            public byte[] Data { get; set; }
            public int Offset { get; set; }
        }

        #endregion

        #region properties
        public int NumberOfUnknownFrames => _frameTypeList.Count(x => x.FrameType > 6);
        /// <summary>
        /// Null when the loaded file had no vorbis comment block.
        /// </summary>
        public FrameHelper HeaderFrame => _frameTypeList.FirstOrDefault(x => x.FrameType == FlacConstants.HEADER_TYPE_VORBIS_COMMENT);
        public bool HasPadding => _paddingOffsets.Count > 0;
        public bool HasPictures => _pictureOffsets.Count > 0;
        public long RawDataStart => _rawDataStart;
        public bool HasUnknownBlocks => _hasUnknownBlocks;
        public int NumberOfUnknownBlocks => _numberOfUnknownBlocks;
        private int ApplicationDataOffset { get; set; }

        public List<long> PictureOffsets => _pictureOffsets;
        public string Version => "FLAC";
        public bool IsVbr => true;
        public byte Channels => _channels;

        public bool Exists
        {
            get => _exists;
            set => _exists = value;
        }

        public int BitsPerSample => _bitsPerSample;

        public long FileSize => _fileSize;

        public int Bitrate => _bitrate;

        public long Duration => _duration;

        public int SampleRate => _sampleRate;

        public string ProfileName => "FLAC";

        public long Filetime => _fileTime;

        public string Filetype => "FLAC";

        public string? Filename => _filename;

        public bool IsValid => _exists;

        public long VorbisCommentsOffset => _vorbisCommentsOffset;

        #endregion

        #region private members

        private string InternalVendor { get; set; }

#pragma warning disable IDE1006
        /// <summary>
        /// Combines the first count bytes (at most four) into an unsigned value, big-endian when
        /// mostSignificantByteFirst is set. The bytes {0x0A, 0xC4, 0x42, 0xF0} give 0x0AC442F0;
        /// with false the same bytes give 0xF042C40A.
        /// </summary>
        private static uint ToUInt(byte[] data, bool mostSignificantByteFirst, int count = 4)
#pragma warning restore IDE1006
        {
            uint result = 0;

            var length = count > 4 ? 3 : count - 1;
            for (var k = 0; k <= length; k++)
            {
                var shiftBy = (mostSignificantByteFirst ? length - k : k);
                result |= (uint)(data[k] << (shiftBy * 8));
            }

            return result;
        }

        /// <summary>
        /// Adds up the stored Offset of each block in list order while its type is one of the six
        /// named here, and stops at the first block of any other type. An empty list gives 0.
        /// </summary>
        public int LastKnownFrameOffset()
        {
            var offset = 0;
            foreach (var frame in _frameTypeList)
            {
                switch (frame.FrameType)
                {
                    case FlacConstants.HEADER_TYPE_PADDING:
                    case FlacConstants.HEADER_TYPE_APPLICATION:
                    case FlacConstants.HEADER_TYPE_SEEKTABLE:
                    case FlacConstants.HEADER_TYPE_VORBIS_COMMENT:
                    case FlacConstants.HEADER_TYPE_CUESHEET:
                    case FlacConstants.HEADER_TYPE_PICTURE:
                        offset += frame.Offset;
                        continue;
                    default:
                        return offset;
                }
            }

            return offset;
        }

        #endregion

        #region IAudioFile methods

        /// <summary>
        /// Clears the block lists and size counters first, so loading again does not add to the
        /// previous file's totals. offset is the stream position of the "fLaC" marker.
        /// </summary>
        public void LoadFromStream(Stream stream, string filename, int offset = 0)
        {
            // Only IOException is caught, and EndOfStreamException with it; other exceptions reach
            // the caller.
            try
            {
                _frameTypeList.Clear();
                _pictureOffsets.Clear();
                _appdataFrames.Clear();
                _seektableFrames.Clear();

                _filename = filename;
                _fileTime = File.GetLastWriteTime(filename).ToFileTime();
                _fileSize = stream.Length;

                var hdr = new FlacHeader();

                var frame = new byte[4];

                _appDataSize = 0;
                _seekTableSize = 0;
                _cueSheetSize = 0;
                _numberOfUnknownBlocks = 0;
                _hasUnknownBlocks = false;
                _rawDataStart = 0;
                _vorbisCommentsOffset = -1;
                _paddingOffsets.Clear();
                _exists = false;
                _paddingSize = 0;
                _originalTagSize = 0;

                // Bytes 16–21 past the marker would hold the start of a picture's MIME type if the
                // first block after the marker were a picture rather than STREAMINFO. "IMAGE/"
                // there selects that case.
                stream.Seek(offset + 16, SeekOrigin.Begin);

                var mimeType = stream.GetFixedSizeString(6);

                stream.Seek(offset, SeekOrigin.Begin);
                hdr.LoadFromStream(stream);

                _pictureOffsets.Clear();

                // Captured before the picture case parses hdr again, so it reflects the first
                // parse at offset.
                var headerFound = hdr.HeaderFound;
                ApplicationDataOffset = 0;

                // In the picture-first case, hdr is parsed again from 4 bytes before the point
                // where the picture reader left the stream.
                if (mimeType.Equals("IMAGE/", StringComparison.CurrentCultureIgnoreCase))
                {
                    _pictureOffsets.Add(offset + 8);
                    var picture = new VorbisPicture();
                    picture.LoadFromStream(stream, offset + 8);
                    stream.Seek(-4, SeekOrigin.Current);
                    hdr.LoadFromStream(stream);
                }

                if (headerFound)
                {
                    // Info bytes 10–13 pack 20 bits of sample rate, 3 bits of channels minus one,
                    // 5 bits of bits-per-sample minus one and the top 4 bits of the sample count.
                    // A 44,100 Hz stereo 16-bit file reads 0x0AC442F0, giving 0x0AC44 = 44100 Hz,
                    // 1+1 = 2 channels and 15+1 = 16 bits.
                    var value = ToUInt(new[] { hdr.Info[10], hdr.Info[11], hdr.Info[12], hdr.Info[13] }, true);

                    _bitsPerSample = (int)((value >> 4 & 31) + 1u);
                    _sampleRate = (int)(value >> 12);
                    _channels = (byte)((value >> 9 & 7u) + 1u);
                    // Bytes 14–17 read as a big-endian 32-bit sample count.
                    _samples = (hdr.Info[14] << 24) | (hdr.Info[15] << 16) | (hdr.Info[16] << 8) | hdr.Info[17];
                    if (_sampleRate > 0)
                    {
                        // Integer division gives whole seconds: 10,584,000 samples at 44,100 Hz is
                        // 240.
                        _duration = _samples / _sampleRate;
                    }
                    else
                    {
                        _duration = 0;
                    }

                    if (_duration != 0)
                    {
                        // A provisional bitrate over the whole file; after the block walk it is
                        // replaced by one over the audio data only.
                        _bitrate = (int)((_fileSize * 8) / _duration / 1000L);
                    }

                    frame[0] = hdr.MetaDataBlockHeader[0];

                    // The walk starts from STREAMINFO's header byte. It stops after the block
                    // whose header has bit 7 set (the last-metadata-block flag) or at end of
                    // stream. Each header is one type byte followed by a 24-bit big-endian body
                    // size.
                    while ((frame[0] & 0x80) == 0 && stream.Position < stream.Length)
                    {
                        stream.ReadExactly(frame, 0, frame.Length);
                        var frameSize = (frame[1] << 16) | (frame[2] << 8) | frame[3];
                        var frameType = (byte)(frame[0] & 0x7F);

                        _frameTypeList.Add(new FrameHelper { FrameType = frameType, Offset = (int)stream.Position, Size = frameSize });

                        // Each branch leaves the stream at the next block header, by seeking past
                        // the body or by reading it into memory. Padding is the only named type
                        // left out of _originalTagSize, and unknown types count only toward the
                        // unknown-block totals.
                        switch (frameType)
                        {
                            case FlacConstants.HEADER_TYPE_PICTURE:
#pragma warning disable CA1508
                                _pictureOffsets.Add(stream.Position);
#pragma warning restore CA1508
                                stream.Seek(frameSize, SeekOrigin.Current);
                                _originalTagSize += frameSize + 4;
                                break;
                            case FlacConstants.HEADER_TYPE_VORBIS_COMMENT:
                                if (_vorbisCommentsOffset == -1)
                                {
                                    _vorbisCommentsOffset = stream.Position;
                                }

                                stream.Seek(frameSize, SeekOrigin.Current);
                                _originalTagSize += frameSize + 4;
                                break;
                            case FlacConstants.HEADER_TYPE_PADDING:
                                _paddingOffsets.Add(stream.Position);
                                stream.Seek(frameSize, SeekOrigin.Current);
                                _paddingSize += frameSize;
                                break;
                            case FlacConstants.HEADER_TYPE_SEEKTABLE:
                                var seekTableFrame = new AppDataFrame { Offset = (int)stream.Position, Data = new byte[frameSize] };
                                stream.ReadExactly(seekTableFrame.Data, 0, frameSize);
                                _seektableFrames.Add(seekTableFrame);
                                _seekTableSize += (frameSize + 4);
                                _originalTagSize += frameSize + 4;
                                break;
                            case FlacConstants.HEADER_TYPE_APPLICATION:
                                var appDataFrame = new AppDataFrame { Offset = (int)stream.Position, Data = new byte[frameSize] };
                                stream.ReadExactly(appDataFrame.Data, 0, frameSize);
                                _appdataFrames.Add(appDataFrame);
                                _appDataSize += (frameSize + 4);
                                _originalTagSize += frameSize + 4;
                                break;
                            case FlacConstants.HEADER_TYPE_CUESHEET:
                                _cueSheetSize = frameSize;
                                stream.Seek(frameSize, SeekOrigin.Current);
                                _originalTagSize += frameSize + 4;
                                break;
                            default:
                                _hasUnknownBlocks = true;
                                _numberOfUnknownBlocks++;
                                stream.Seek(frameSize, SeekOrigin.Current);
                                break;
                        }
                    }

                    _exists = true;
                    // The first byte after the last metadata block, where audio frames begin;
                    // SaveTag copies the audio from here.
                    _rawDataStart = stream.Position;
                }

                var dataSize = _fileSize - _rawDataStart;
                if (_duration != 0)
                {
                    // Kilobits per second over the bytes after the metadata: 24,000,000 bytes over
                    // 240 s gives 800.
                    _bitrate = (int)((dataSize) * 8 / _duration / 1000);
                }
                else
                {
                    _bitrate = 0;
                }

                // A zero duration, from zero samples or a zero sample rate, marks the load as
                // failed even when a header was found.
                if (_duration == 0)
                {
                    _exists = false;
                }
            }
            catch (IOException)
            {
                _exists = false;
            }
        }

        /// <summary>
        /// Recalculate and update bitrate. This is useful when changing tags. 
        /// </summary>
        public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
        {
        }

        /// <summary>
        /// Writes a 4-byte block header into the caller's buffer, which must hold at least 4 bytes
        /// and keeps these bytes afterwards, then writes the tag body. 132 is the vorbis comment
        /// type with bit 7 set. The size is stored as 24 bits big-endian and wraps above 0xFFFFFF:
        /// 70,000 becomes 0x01, 0x11, 0x70.
        /// </summary>
        public static void WriteVorbisTag(Stream stream, VorbisTag vorbisTag,
            bool isLastBlock, byte[] metaDataBlockHeader)
        {
            var blockSize = (int)(vorbisTag.Size % 0x1000000L);
            var highByte = blockSize / 0x10000;
            var lowWord = blockSize % 0x10000;
            var middleByte = lowWord / 0x100;
            var lowByte = lowWord % 0x100;

            // Block type 4 is VORBIS, block type 0 is STREAMINFO.  
            // The last 3 bytes form the size...
            metaDataBlockHeader[0] = isLastBlock ? (byte)132 : (byte)FlacConstants.HEADER_TYPE_VORBIS_COMMENT;
            metaDataBlockHeader[1] = (byte)highByte;
            metaDataBlockHeader[2] = (byte)middleByte;
            metaDataBlockHeader[3] = (byte)lowByte;

            // Add block type 4 (VORBIS) ontop of StreamInfo's block type of 0
            stream.Write(metaDataBlockHeader, 0, metaDataBlockHeader.Length);
            vorbisTag.SaveToStream(stream);
        }

        /// <summary>
        /// Uses the same header layout as WriteVorbisTag, with 129 as the padding type plus the
        /// last-block flag, followed by paddingSize zero bytes.
        /// </summary>
        public static void WritePadding(Stream stream, long paddingSize, bool isLastBlock)
        {
            var blockHeader = new byte[4];

            var blockSize = (int)(paddingSize % 0x1000000L);
            var highByte = blockSize / 0x10000;
            var lowWord = blockSize % 0x10000;
            var middleByte = lowWord / 0x100;
            var lowByte = lowWord % 0x100;

            if (isLastBlock)
            {
                blockHeader[0] = 129;
            }
            else
            {
                blockHeader[0] = FlacConstants.HEADER_TYPE_PADDING;
            }

            blockHeader[1] = (byte)highByte;
            blockHeader[2] = (byte)middleByte;
            blockHeader[3] = (byte)lowByte;

            // Add block type 1 (PADDING)
            stream.Write(blockHeader, 0, blockHeader.Length);

            var padBytes = new byte[paddingSize];
            stream.Write(padBytes, 0, padBytes.Length);
        }

        /// <summary>
        /// Writes back the APPLICATION bodies captured at load, in the order they were read. None
        /// gets the last-block flag; the only caller writes a vorbis comment block after them.
        /// </summary>
        private void WriteAppDataBlocks(FileStream stream)
        {
            var blockHeader = new byte[4];

            foreach (var frame in _appdataFrames)
            {
                var blockSize = frame.Data.Length % 0x1000000;
                var highByte = blockSize / 0x10000;
                var lowWord = blockSize % 0x10000;
                var middleByte = lowWord / 0x100;
                var lowByte = lowWord % 0x100;

                blockHeader[0] = FlacConstants.HEADER_TYPE_APPLICATION;
                blockHeader[1] = (byte)highByte;
                blockHeader[2] = (byte)middleByte;
                blockHeader[3] = (byte)lowByte;

                // Add block type 2 (APPLICATION)
                stream.Write(blockHeader, 0, blockHeader.Length);
                stream.Write(frame.Data, 0, frame.Data.Length);
            }
        }

        /// <summary>
        /// Works like WriteAppDataBlocks, for the SEEKTABLE bodies.
        /// </summary>
        private void WriteSeektableBlocks(FileStream stream)
        {
            var blockHeader = new byte[4];

            foreach (var frame in _seektableFrames)
            {
                var blockSize = frame.Data.Length % 0x1000000;
                var highByte = blockSize / 0x10000;
                var lowWord = blockSize % 0x10000;
                var middleByte = lowWord / 0x100;
                var lowByte = lowWord % 0x100;

                blockHeader[0] = FlacConstants.HEADER_TYPE_SEEKTABLE;
                blockHeader[1] = (byte)highByte;
                blockHeader[2] = (byte)middleByte;
                blockHeader[3] = (byte)lowByte;

                // Add block type 3 (SEEKTABLE)
                stream.Write(blockHeader, 0, blockHeader.Length);
                stream.Write(frame.Data, 0, frame.Data.Length);
            }
        }

        /// <summary>
        /// Rewrites the metadata area in place right after STREAMINFO and sizes the closing padding
        /// so the new blocks end where the old metadata ended; the audio is not moved. An old
        /// 1,000-byte comment (1,004 with its header) plus 4,096 padding bytes gives 5,104. A new
        /// 1,500-byte comment needs 1,504, leaving 5,104 − 1,504 − 4 = 3,596 padding bytes, and
        /// 1,504 + 4 + 3,596 = 5,104.
        /// </summary>
        private void SaveTagUseExistingPadding(string filename, VorbisTag vorbisTag, bool originalHasUnknownBlocks)
        {
            //------------------------
            //New tag fits in the current
            //space and we have padding to just overwrite it...
            //this part is much easier and faster...
            //------------------------

            var newRequiredSpace = vorbisTag.Size + 4 + vorbisTag.PictureSize + _seekTableSize + _cueSheetSize + _appDataSize;
            var originalTagSize = _originalTagSize + _paddingSize + 4;

            //!!!We take away 4 to make up for the header...
            var bytesLeftOver = originalTagSize - newRequiredSpace - 4;
            if (!vorbisTag.HasPictures)
            {
                if (_paddingSize == 0 && _pictureOffsets.Count == 0)
                {
                    //lose the header for the vorbis block.
                    bytesLeftOver -= 4;
                }
                else if (_paddingSize == 0 && _pictureOffsets.Count > 1)
                {
                    //keep the headers for the other images
                    bytesLeftOver += (_pictureOffsets.Count * 4);
                }
            }

            var metaDataBlockHeader = new byte[4];
            var hdr = new FlacHeader();

            // The ID3v2 check reads from position 0 of the freshly opened stream. The header is
            // then read from just past any ID3v2 tag, so the next write lands on the first block
            // after STREAMINFO.
            using var stream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite);
            var id3V2 = new Id3V2Tag(_iimTagSettings, new CustomFieldMapper());
            id3V2.LoadFromStream(stream, filename, SeekOrigin.Current);
            if (id3V2.Exists)
                stream.Position = id3V2.Size;
            else
                stream.Position = 0;

            hdr.LoadFromStream(stream);

            var hasPictures = vorbisTag.HasPictures;
            var hadUnknownBlock = originalHasUnknownBlocks;
            // A leftover of zero or less writes no padding, which lets the vorbis comment block
            // become the last block.
            var hasPadding = bytesLeftOver > 0;
            var hasAppDataBlocks = _appdataFrames.Count > 0;
            var hasSeekTableBlocks = _seektableFrames.Count > 0;

            // Returning here leaves the file untouched, since nothing has been written yet.
            if (hdr.StreamMarker != "fLaC") return; //not a valid flac file

            // Blocks are written in the order application, seek table, vorbis comment, pictures,
            // padding. Cue sheets are not written here, which is why SaveTag sends files with a
            // cue sheet to the full rewrite.
            if (hasAppDataBlocks)
            {
                WriteAppDataBlocks(stream);
            }

            if (hasSeekTableBlocks)
            {
                WriteSeektableBlocks(stream);
            }

            if (vorbisTag != null)
            {
                var isLastBlock = !hasPictures && !hasPadding && !hadUnknownBlock;
                WriteVorbisTag(stream, vorbisTag, isLastBlock, metaDataBlockHeader);
            }

            if (hasPictures)
            {
                vorbisTag.SavePicturesToStream(stream);
            }

            if (hasPadding)
            {
                // Padding is always marked last, as nothing is written after it.
                WritePadding(stream, bytesLeftOver, true);
            }
        }

        /// <summary>
        /// Clears tags by saving the given tag through SaveTag with the flags captured at load. A
        /// read-only file is made writable only when the settings allow it; otherwise an
        /// IOException is thrown before anything changes. Without settings, the file time is
        /// updated.
        /// </summary>
        public void ClearTags(string filename, VorbisTag? vorbisTag, bool id3V1TagExists)
        {
            var updateFileTime = true;

            if (_iimTagSettings != null)
            {
                updateFileTime = _iimTagSettings.UpdateFileTimeOnSave;
            }

            var changedReadOnlyAttribute = false;
            var hadReadOnly = ValviDexHelpers.FileIsReadOnly(filename);
            if (hadReadOnly)
            {
                if (_iimTagSettings != null && _iimTagSettings.OverrideReadOnlyAttributeOnSave)
                {
                    changedReadOnlyAttribute = ValviDexHelpers.RemoveReadOnlyAttribute(filename);
                }

                if (!changedReadOnlyAttribute)
                {
                    throw new IOException("File is read only");
                }
            }

            var originalHasPadding = HasPadding;
            var originalRawDataStart = RawDataStart;
            var originalHasUnknownBlocks = HasUnknownBlocks;
            var numberOfUnknownBlocks = NumberOfUnknownBlocks;
            SaveTag(filename, vorbisTag!, id3V1TagExists, originalHasPadding,
                originalHasUnknownBlocks, originalRawDataStart, numberOfUnknownBlocks,
                updateFileTime, changedReadOnlyAttribute, null);

        }

        /// <summary>
        /// The in-place path is taken only when the new blocks fit the old space and the file has
        /// exactly one padding block, no unknown blocks and no cue sheet. Otherwise a temporary
        /// file is built in this order: STREAMINFO, vorbis comment, pictures, a 4,096-byte padding
        /// block, the copied blocks, then the audio. That file then replaces the original.
        /// </summary>
        public void SaveTag(string filename, VorbisTag vorbisTag, bool hasId3V1, bool originalHasPadding,
            bool originalHasUnknownBlocks, long originalRawDataStart, int numberOfUnknownBlocks, bool updateFileTime,
            bool changedReadOnlyAttribute, IValviDexLogger? logger = null)
        {
            var frame = new byte[4];
            var hdr = new FlacHeader();

            vorbisTag.IsFlac = true;

            int currentBytesCount = 0;
            var unknownBlocksCount = 0;

            var hasValidVorbisHeader = false;

            var missingFlacMarker = false;

            var normalTagSize = vorbisTag.Size + 4 + vorbisTag.PictureSize + _seekTableSize + _cueSheetSize + _appDataSize;
            var origTagSize = _originalTagSize + _paddingSize + 4;

            //Cue sheet and unknown blocks are only kept by the full rewrite
            if (normalTagSize <= origTagSize && _paddingOffsets.Count == 1 && !originalHasUnknownBlocks && _cueSheetSize == 0)
            {
                SaveTagUseExistingPadding(filename, vorbisTag, originalHasUnknownBlocks);
                return;
            }

            var tempFilename = Path.GetTempFileName();

            logger?.Debug("***** REWRITE FULL");

            using var tempStream = new FileStream(tempFilename, FileMode.Create);
            using var stream = new FileStream(filename, FileMode.Open);
            using var reader = new BinaryReader(stream, Encoding.UTF8, true);

            //Get the Id3V2. We need to work out where it finishes and we overwrite it...
            var id3V2 = new Id3V2Tag(_iimTagSettings, new CustomFieldMapper());
            id3V2.LoadFromStream(stream, filename, SeekOrigin.Current);

            var fileLength = stream.Length;
            // 128 bytes is the size of an ID3v1 tag; ending the copy that many bytes early leaves
            // it out of the rewritten file.
            if (hasId3V1)
                fileLength -= 128;

            //Read header if its present...
            stream.Position = id3V2.Size + 16;

            // Same picture-first check as in LoadFromStream. In that case STREAMINFO is not read
            // from the file; only the marker is set.
            var mimeType = stream.GetFixedSizeString(6);

            if (mimeType.Equals("IMAGE/", StringComparison.CurrentCultureIgnoreCase))
            {
                var picture = new VorbisPicture();
                picture.LoadFromStream(stream, id3V2.Size + 8);
                hdr.StreamMarker = "fLaC";
            }
            else
            {
                stream.Position = id3V2.Size;
                hdr.LoadFromStream(stream);
            }

            //The vorbis comment block always follows STREAMINFO, so STREAMINFO is written as not last
            var streamInfoBlockHeader = hdr.MetaDataBlockHeader[0];
            // The original byte is restored right after writing, because both block scans below
            // start from it to decide whether any blocks follow STREAMINFO.
            hdr.MetaDataBlockHeader[0] &= 0x7F;
            hdr.SaveToStream(tempStream);
            hdr.MetaDataBlockHeader[0] = streamInfoBlockHeader;

            // The position just past STREAMINFO, where the copy pass restarts its scan.
            var metaDataBlockPointer = stream.Position;

            var hasPictures = vorbisTag.HasPictures;
            //Seek table, application and cue sheet blocks are copied along with the unknown blocks
            var copiedBlocksCount = numberOfUnknownBlocks + _frameTypeList.Count(x => x.FrameType is FlacConstants.HEADER_TYPE_APPLICATION or FlacConstants.HEADER_TYPE_SEEKTABLE or FlacConstants.HEADER_TYPE_CUESHEET);
            // Application, seek table and cue sheet blocks go through the same raw copy as unknown
            // blocks, so any of them turns on the copy pass. One seek table and one unknown block
            // give a copiedBlocksCount of 2.
            var hadUnknownBlock = originalHasUnknownBlocks || copiedBlocksCount > 0;
            // A padding block is written whenever the old file had padding or the new tag carries
            // pictures.
            var hasPadding = originalHasPadding || hasPictures;

            if (hdr.StreamMarker != "fLaC")
            {
                missingFlacMarker = true; //not a valid flac file
            }
            else
            {
                if (vorbisTag != null)
                {
                    hasValidVorbisHeader = true;
                    // vorbisLocation is the position after STREAMINFO; the scan below only
                    // collects the old vendor string and then returns here.
                    var vorbisLocation = stream.Position;

                    frame[0] = hdr.MetaDataBlockHeader[0];

                    //Find the Vorbis comment block...
                    while ((frame[0] & 0x80) == 0 &&
                           stream.Position < fileLength)
                    {
                        stream.ReadExactly(frame, 0, frame.Length);

                        currentBytesCount = (frame[1] << 16) | (frame[2] << 8) | frame[3];

                        if ((frame[0] & 0x7F) == FlacConstants.HEADER_TYPE_VORBIS_COMMENT)
                        {
                            //Just need to reset this position to the initial vorbis location
                            //As we ignore the value coming back from the VorbisTag.SaveToStream

                            var vendorLength = reader.ReadInt32();
                            // The vendor length is a little-endian 32-bit value from BinaryReader.
                            // It is accepted only if it fits both the block body after the length
                            // field and the rest of the file; an empty vendor leaves VendorName
                            // unchanged.
                            if (vendorLength >= 0 &&
                                vendorLength <= currentBytesCount - 4 &&
                                vendorLength <= fileLength - stream.Position)
                            {
                                var vendor = stream.GetFixedSizeString(vendorLength);
                                if (!string.IsNullOrEmpty(vendor))
                                {
                                    vorbisTag.VendorName = vendor;
                                }
                            }

                            stream.Position = vorbisLocation;
                            break;
                        }

                        // Skips the body of any block that is not the vorbis comment.
                        stream.Position += currentBytesCount;
                    }


                    // frame is reused as the header buffer that WriteVorbisTag fills; the copy
                    // pass below sets frame[0] again before reading.
                    var hasNoPaddingAndNoUnknownBlocks = !hasPictures && !hasPadding && !hadUnknownBlock;
                    WriteVorbisTag(tempStream, vorbisTag, hasNoPaddingAndNoUnknownBlocks, frame);
                }

                if (hasPictures)
                {
                    vorbisTag.SavePicturesToStream(tempStream);
                    stream.Position += currentBytesCount;
                }

                if (hasPadding)
                {
                    // Padding is marked last only when no copied blocks are written after it.
                    var isLastBlock = !hadUnknownBlock;

                    WritePadding(tempStream, PADDING_SIZE, isLastBlock);

                }

                if (hadUnknownBlock)
                {
                    // The second scan restarts at the first block after STREAMINFO. It skips
                    // picture, vorbis comment and padding blocks because their replacements were
                    // already written.
                    stream.Position = metaDataBlockPointer;

                    frame[0] = hdr.MetaDataBlockHeader[0];
                    while ((frame[0] & 0x80) == 0 &&
                           stream.Position < fileLength)
                    {
                        stream.ReadExactly(frame, 0, frame.Length);

                        currentBytesCount = (frame[1] << 16) | (frame[2] << 8) | frame[3];

                        var blockType = frame[0] & 0x7F;
                        switch (blockType)
                        {
                            case FlacConstants.HEADER_TYPE_PICTURE:
                            case FlacConstants.HEADER_TYPE_VORBIS_COMMENT:
                            case FlacConstants.HEADER_TYPE_PADDING:
                                stream.Position += currentBytesCount;
                                break;
                            default:
                                unknownBlocksCount++;

                                // A copied block gets the last-block flag only if it is the
                                // copiedBlocksCount-th one, and setting frame[0] also ends the
                                // while loop after it. With a count of 2, the first copy is
                                // written with bit 7 cleared and the second with it set.
                                if (unknownBlocksCount == copiedBlocksCount)
                                {
                                    //Found the last block
                                    frame[0] = (byte)(blockType + 128);
                                }
                                else
                                {
                                    //Clear the last-block marker
                                    frame[0] = (byte)blockType;
                                }

                                //Write data out.
                                tempStream.Write(frame, 0, frame.Length);

                                //Just write the raw data to the file
                                var dataBytes = new byte[currentBytesCount];
                                stream.ReadExactly(dataBytes, 0, dataBytes.Length);
                                tempStream.Write(dataBytes, 0, dataBytes.Length);
                                break;
                        }
                    }
                }

                // The audio starts at the position recorded at load, not where the scan stopped,
                // and runs to fileLength; the whole remainder is held in one array.
                stream.Position = originalRawDataStart;
                var remainingData = new byte[fileLength - stream.Position];
                stream.ReadExactly(remainingData, 0, remainingData.Length);
                tempStream.Write(remainingData, 0, remainingData.Length);
            }


            // Both streams are closed before the checks below; the original was only read, so a
            // thrown exception leaves it as it was.
            tempStream.Close();
            stream.Close();

            if (missingFlacMarker)
            {
                throw new Exception("File " + filename + " does not contain a valid FLAC signature");
            }

            if (!hasValidVorbisHeader)
            {
                throw new Exception("File " + filename + " does not contain a valid FLAC meta-block");
            }

            //Preserve the original creation time
            if (!updateFileTime)
            {
                // The original creation time is copied onto the temporary file before that file
                // takes the original's name.
                var originalCreationTime = File.GetCreationTime(filename);
                File.SetCreationTime(tempFilename, originalCreationTime);
            }

            //Overwrite the file with our updated tags.
            try
            {
                File.Delete(filename);
                File.Move(tempFilename, filename);

                // The read-only attribute is put back only after the new file is in place.
                if (changedReadOnlyAttribute)
                {
                    ValviDexHelpers.AddReadOnlyAttribute(filename);
                }
            }
            catch
            {
                //Assuming we had a problem writing a new file - delete it, unless the original is already gone...
                if (File.Exists(filename))
                {
                    File.Delete(tempFilename);
                }

                throw;
            }
        }

        /// <summary>
        /// Turns each picture block recorded at load into a padding block in place. The body is
        /// zeroed and the type becomes padding, while the size bytes and bit 7 stay, so block
        /// lengths and the last-block marker still match.
        /// </summary>
        public void RemovePictures(string filename)
        {
            if (_pictureOffsets.Count == 0)
            {
                return;
            }

            var blockHeader = new byte[4];
            using var stream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            foreach (var offset in _pictureOffsets)
            {
                stream.Position = offset - 4;
                stream.ReadExactly(blockHeader, 0, blockHeader.Length);
                // Reading the header left the stream at the body, so the zeros overwrite the
                // picture data itself; their count is the header's 24-bit big-endian size.
                var padBytes = new byte[(blockHeader[1] << 16) | (blockHeader[2] << 8) | blockHeader[3]];
                stream.Write(padBytes, 0, padBytes.Length);
                stream.Position = offset - 4;

                //Write the PADDING BlockType, keeping the last-block marker
                stream.WriteByte((byte)((blockHeader[0] & 0x80) | FlacConstants.HEADER_TYPE_PADDING));
            }
        }

        /// <summary>
        /// Slides a 4-byte window forward one byte at a time from initialPos. It looks for bytes
        /// that would fit a block header of type 1 to 6 without the last-block flag and with a
        /// nonzero low size byte. It returns the window's start, or 0 once the search passes the
        /// middle of the file.
        /// </summary>
        private static int FindNextPos(string filename, int initialPos)
        {
            using var tempStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            tempStream.Position = initialPos;
            var found = false;
            var frame = new byte[4];
            while (!found)
            {
                tempStream.ReadExactly(frame, 0, 4);
                if (frame[0] > 0 && frame[0] <= 6 && frame[3] != 0)
                {
                    found = true;
                }
                else
                {
                    // Reading 4 bytes and then stepping back 3 moves the window forward by one
                    // byte.
                    tempStream.Position -= 3;
                }

                if (!found)
                {
                    if (tempStream.Position > tempStream.Length / 2)
                    {
                        break;
                    }
                }
            }

            return found ? (int)tempStream.Position - 4 : 0;
        }

        public void FindRawDataStartPosition(string filename)
        {
            FindNextPos(filename, HeaderFrame.Offset);
        }
        #endregion

    }

}
