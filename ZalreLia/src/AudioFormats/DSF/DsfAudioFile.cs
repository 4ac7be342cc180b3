/*
 * Reads the header chunks of a DSF file ("DSD ", "fmt " and "data", checked in that order) into a
 * DsfInfo snapshot. The snapshot-backed properties read from it and fall back to defaults while it
 * is null. The static ClearTags and SaveTags use the same parser to find the metadata pointer,
 * then edit the file in place. They either cut the file at that pointer or write cached tag bytes
 * there, then patch the total-size and pointer fields of the "DSD " chunk at byte offsets 12 and
 * 20. Both open the file twice: read-only to parse, then again for writing once the first stream
 * is closed.
 */
#nullable enable

using System;
using System.IO;
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Helpers;

namespace ZalreLia.AudioFormats.DSF
{
    public class DsfAudioFile : IAudioFile
    {
        /// <summary>
        /// Null until a load succeeds; a failed load keeps any earlier snapshot, because _info is
        /// assigned only when InternalReadStream returns.
        /// </summary>
        private DsfInfo? _info;

        #region properties

        /// <summary>
        /// The DSD file version
        /// </summary>
        public string Version
        {
            get { return _info?.Version ?? "Unknown DSF Version"; }
        }
        public bool IsVbr => false;
        public byte Channels => (byte)(_info?.Channels ?? 0);
        public bool Exists { get; set; }
        public int BitsPerSample => _info?.BitsPerSample ?? 0;
        public long FileSize => _info?.FileSize ?? 0;
        public int Bitrate => _info?.Bitrate ?? 0;
        /// <summary>
        /// Whole seconds, since DurationSeconds is truncated: 8,467,200 samples at 2,822,400 Hz
        /// gives 3.
        /// </summary>
        public long Duration => (long)(_info?.DurationSeconds ?? 0);
        public int SampleRate => _info?.SampleRate ?? 0;

        public string ProfileName => "DSD Raw";
        public long Filetime => _info?.FileTime ?? 0;
        public string Filetype => "DSF";
        public string Filename => _info?.Filename ?? string.Empty;
        public bool IsValid => true;
        #endregion

        /// <summary>
        /// Does this file have an ID3V2 tag at the end of it?
        /// </summary>
        public bool HasId3V2 => _info?.Id3V2Position > 0;

        /// <summary>
        /// Location of the Id3V2 tag
        /// </summary>
        public long Id3V2Offset => _info?.Id3V2Position ?? 0;

        public void LoadFromStream(Stream stream, string filename, int offset = 0)
        {
            // Only the InvalidDataException thrown by a failed chunk-ID check becomes Exists =
            // false. Other exceptions, such as EndOfStreamException from a stream shorter than the
            // header, reach the caller.
            try
            {
                _info = InternalReadStream(stream, filename);
                Exists = true;
            }
            catch (InvalidDataException)
            {
                Exists = false;
            }
        }

        /// <summary>
        /// Recalculate and update bitrate. This is useful when changing tags. 
        /// </summary>
        public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
        {
        }

        private static DsfInfo InternalReadStream(Stream stream, string filename)
        {
            // The modification time comes from the file system by name, not from the stream, as a
            // Windows file time.
            var modifyTime = File.GetLastWriteTime(filename).ToFileTime();
            var fileLength = stream.Length;

            // Parsing always starts at byte 0, whatever position the caller left. The reader is
            // told to leave the stream open because the caller owns it.
            stream.Position = 0;
            using var reader = new BinaryReader(stream, Encoding.UTF8, true);

            // DSD header
            if (new string(reader.ReadChars(4)) != "DSD ")
            {
                throw new InvalidDataException("Not a DSF file");
            }

            // The "DSD " chunk holds its ID, chunk size, total file size and then the metadata
            // pointer. The size field therefore sits at offset 12 and the pointer at offset 20,
            // the offsets ClearTags and SaveTags write to.
            reader.ReadInt64(); // chunk size
            reader.ReadInt64(); // file size
            // A pointer of 0 means no metadata chunk; HasId3V2 and both tag methods test for a
            // value above 0.
            var metaDataPointer = reader.ReadInt64();

            // fmt chunk
            if (new string(reader.ReadChars(4)) != "fmt ")
            {
                throw new InvalidDataException("Expected fmt chunk");
            }

            // Only the version, channel count, sample rate, bits per sample and sample count are
            // kept; the other fmt fields are read just to move the reader forward.
            reader.ReadInt64(); // fmt chunk size
            var formatVersion = reader.ReadUInt32();
            reader.ReadUInt32(); // format id
            reader.ReadUInt32(); // channel type
            var channelCount = (int)reader.ReadUInt32();
            var sampleRate = (int)reader.ReadUInt32();
            var bitsPerSample = reader.ReadUInt32();
            // Read unsigned and cast to long; DurationSeconds divides this count by SampleRate.
            var sampleCount = (long)reader.ReadUInt64();
            reader.ReadUInt32(); // block size per channel
            reader.ReadUInt32(); // reserved

            // data chunk
            if (new string(reader.ReadChars(4)) != "data")
            {
                throw new InvalidDataException("Expected data chunk");
            }

            // Reading stops after the data chunk size, so the sample data itself is never read.
            reader.ReadUInt64(); // data chunk size

            // Kilobits per second from the header alone: 2,822,400 Hz × 1 bit × 2 channels / 1000
            // = 5644.8, stored as 5644 after the cast.
            var bitrate = (sampleRate * (long)bitsPerSample * channelCount) / 1000.0;

            // FileSize is the stream length, not the size field from the header.
            return new DsfInfo
            {
                Channels = channelCount,
                SampleRate = sampleRate,
                SampleCount = sampleCount,
                BitsPerSample = (int)bitsPerSample,
                Bitrate = (int)bitrate,
                Version = $"{formatVersion}",
                Id3V2Position = metaDataPointer,
                Filename = filename,
                FileSize = fileLength,
                FileTime = modifyTime
            };
        }

        /// <summary>
        /// Removes trailing metadata by truncating the file at the metadata pointer; a file whose
        /// pointer is 0 is opened for writing but left unchanged.
        /// </summary>
        public static void ClearTags(string filename)
        {
            DsfInfo info;

            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                info = InternalReadStream(stream, filename);
            }

            using (var stream = new FileStream(filename, FileMode.Open))
            {
                if (info.Id3V2Position > 0)
                {
                    // Truncate file at end of audio data, then rewrite the pointer.
                    stream.Position = 0;

                    // info.FileSize was taken from this same file's length, so oldSize equals the
                    // metadata pointer. A 1,000,000-byte file with its pointer at 990,000 is cut
                    // to 990,000 bytes.
                    var oldSize = stream.Length - (info.FileSize - info.Id3V2Position);
                    stream.SetLength(oldSize);

                    // Adjust file length
                    stream.Position = 12;
                    // The new length goes into the total-size field at offset 12, and the next
                    // write continues at offset 20.
                    var dataLengthBytes = BitConverter.GetBytes(oldSize);
                    stream.Write(dataLengthBytes, 0, dataLengthBytes.Length);

                    // Adjust metadata pointer
                    dataLengthBytes = BitConverter.GetBytes(0L);
                    // Writing zero into the pointer field at offset 20 makes later loads report no
                    // tag.
                    stream.Write(dataLengthBytes, 0, dataLengthBytes.Length);
                }
            }
        }

        /// <summary>
        /// Writes the whole content of cacheFilename as the metadata chunk, at the existing pointer
        /// or, when there is none, at the end of the file. It then patches the size and pointer
        /// fields to match.
        /// </summary>
        public static void SaveTags(string filename, string cacheFilename)
        {
            DsfInfo info;

            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                info = InternalReadStream(stream, filename);
            }

            var targetPointer = 0L;
            if (info.Id3V2Position > 0)
            {
                targetPointer = info.Id3V2Position;
            }
            else
            {
                // With no existing tag, the new one is appended at the current end of the file.
                targetPointer = info.FileSize;
            }

            // A file too short to hold the header fails parsing before this point, so
            // targetPointer is nonzero for any file that reaches here.
            if (targetPointer != 0)
            {
                // We have an existing tag, or place to add metadata

                // Read cached tags into memory
                using (var memory = new MemoryStream())
                {
                    using (var cacheStream = new FileStream(cacheFilename, FileMode.Open, FileAccess.Read))
                    {
                        cacheStream.CopyTo(memory);
                    }

                    using (var stream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite))
                    {
                        // Write new metadata to end of file; the metadata chunk is the ID3v2 tag itself
                        stream.Position = targetPointer;
                        // The whole cache is held in one array and written in a single call.
                        var outputBytes = new byte[memory.Length];
                        memory.Position = 0;
                        memory.ReadExactly(outputBytes, 0, (int)memory.Length);
                        stream.Write(outputBytes, 0, outputBytes.Length);
                        // Drop what is left of a longer old tag
                        stream.SetLength(stream.Position);

                        // Truncating at the end of the new tag removes the tail of a longer old
                        // tag: a 3,000-byte old tag replaced by 2,000 bytes leaves no 1,000-byte
                        // remainder. fileLength is the length after that cut.
                        var fileLength = stream.Length;

                        // Adjust file length
                        stream.Position = 12;
                        // Appending 2,000 bytes to a tagless 500,000-byte file stores size 502,000
                        // at offset 12 and pointer 500,000 at offset 20.
                        var dataLengthBytes = BitConverter.GetBytes(fileLength);
                        stream.Write(dataLengthBytes, 0, dataLengthBytes.Length);

                        // Adjust metadata pointer
                        dataLengthBytes = BitConverter.GetBytes(targetPointer);
                        stream.Write(dataLengthBytes, 0, dataLengthBytes.Length);
                    }
                }
            }
        }
        /// <summary>
        /// A plain snapshot filled once by InternalReadStream and read by the properties above.
        /// </summary>
        public class DsfInfo
        {
            public int Channels, SampleRate;
            public long SampleCount;
            public string? Version;
            public int BitsPerSample;
            public int Bitrate;
            public double DurationSeconds => (double)SampleCount / SampleRate;

            public long Id3V2Position;

            public long FileTime;
            public string? Filename;
            public long FileSize;
        }

    }

}
