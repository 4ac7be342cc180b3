/*
 * Reads and rewrites RIFF/WAVE files. LoadFromStream walks the chunk list to load the fmt fields
 * and record where a LIST/INFO chunk and an id3 chunk sit. The save and delete methods copy chunks
 * into a temporary file, add or drop tag chunks, patch the RIFF size at offset 4 and move the
 * result over the original. ReadRiffHeader sets _riffSize and _validHeader, which the instance
 * load, save and delete loops then use as their end bound and guard, so it runs first on each
 * pass. WaveChunkHeader reads and writes the 8-byte chunk headers, and WaveFmtHeader decodes the
 * format fields behind Channels, SampleRate, Bitrate and Duration.
 */
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.Wave;

namespace ZalreLia.AudioFormats.Wave
{
    public class WaveAudioFile : IAudioFile
    {
        private const string RIFF_ID = "RIFF";
        private const string WAVE_ID = "WAVE";
        private const string FMT_ID = "fmt ";
        private const string DATA_ID = "data";
        private const string LIST_ID = "LIST";
        private const string INFO_ID = "INFO";
        private const string ID3_ID = "id3 ";

        /// <summary>
        /// Size field of the RIFF header: everything after the first 8 bytes. The instance chunk
        /// loops use it as their end bound, and FileSize and Duration return or divide it.
        /// </summary>
        private uint _riffSize;

        /// <summary>
        /// Set by ReadRiffHeader; IsValid returns it, and load and save stop early when it is
        /// false.
        /// </summary>
        private bool _validHeader;
        private string _filename;
        private long _fileTime;
        private readonly WaveFmtHeader _fmtChunk = new WaveFmtHeader();
        private bool _exists;


        /// <summary>
        /// Offset just after the "INFO" form type of a LIST/INFO chunk, or 0 when none was found;
        /// ListSize holds that chunk's size field.
        /// </summary>
        public long ListPosition { get; private set; }
        public long ListSize { get; private set; }
        /// <summary>
        /// Offset of the id3 chunk's data, just after its 8-byte header, or 0; Id3Size holds its
        /// size field.
        /// </summary>
        public long Id3Position { get; private set; }
        public long Id3Size { get; private set; }

        /// <summary>
        /// Reads 12 bytes from the reader's current position: the chunk id, the size and the form
        /// type. The header counts as valid only when the id is "RIFF", the form is "WAVE" and the
        /// size is nonzero.
        /// </summary>
        private void ReadRiffHeader(BinaryReader reader)
        {
            WaveChunkHeader chunk = new WaveChunkHeader();
            chunk.LoadFromStream(reader);
            _riffSize = chunk.Size;
            string formType = new string(reader.ReadChars(4));
            
            _validHeader = (chunk.Header == RIFF_ID) && (formType == WAVE_ID) && (chunk.Size != 0);
        }

        /// <summary>
        /// Writes "RIFF", a zero size and "WAVE". Callers seek back to offset 4 and write the real
        /// size once every chunk is copied.
        /// </summary>
        private static void WriteRiffHeader(BinaryWriter writer)
        {
            WaveChunkHeader riffChunk = new WaveChunkHeader()
            {
                Header = RIFF_ID,
                Size = 0
            };
            riffChunk.SaveToStream(writer);
            var wave = Encoding.ASCII.GetBytes(WAVE_ID);
            writer.BaseStream.Write(wave, 0, wave.Length);
        }

        /// <summary>
        /// Reads the 16 bytes of format fields, then seeks to the end of the declared size so any
        /// extension bytes are passed. For example, an 18-byte fmt chunk leaves 2 bytes that this
        /// seek skips.
        /// </summary>
        private void ProcessFmtChunk(BinaryReader reader, long size)
        {
            long fmtPos = reader.BaseStream.Position;
            _fmtChunk.LoadFromStream(reader);
            reader.BaseStream.Position = fmtPos + size;
        }
        
        /// <summary>
        /// Called with the reader just past a LIST header. It reads the 4-byte list type and, only
        /// for "INFO", records the position after it and the size. Both branches step back the 4
        /// bytes read and skip the declared size, leaving the stream at the end of the chunk data.
        /// </summary>
        private void ProcessListChunk(BinaryReader reader, long size)
        {
            string info = new string(reader.ReadChars(4));
            if (info == INFO_ID)
            {
                ListPosition = reader.BaseStream.Position;
                ListSize = size;
                reader.BaseStream.Position -= 4;
                reader.BaseStream.Position += size;
            }
            else
            {
                reader.BaseStream.Position -= 4;
                reader.BaseStream.Position += size;
            }
        }

        /// <summary>
        /// The stream is read from its current position, so it must sit at the RIFF header. The
        /// filename is used only for the existence check, Filename and the write time.
        /// </summary>
        public void LoadFromStream(Stream stream, string filename, int offset = 0)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    _exists = false;
                    return;
                }

                _exists = true;
                _filename = filename;
                _fileTime = File.GetLastWriteTime(filename).ToFileTime();
                // Positions from an earlier load are reset, so a file without LIST or id3 chunks
                // reports 0 for both.
                ListPosition = 0;
                ListSize = 0;
                Id3Position = 0;
                Id3Size = 0;
                using BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true);
                ReadRiffHeader(reader);
                if (!_validHeader)
                {
                    _exists = false;
                    return;
                }

                bool fmtFound = false;
                WaveChunkHeader chunk = new WaveChunkHeader();
                // Skips chunks until "fmt " is found; if the stream ends first, Exists becomes
                // false and the method returns.
                while (!fmtFound)
                {
                    chunk.LoadFromStream(reader);
                    if (chunk.Header == FMT_ID)
                    {
                        fmtFound = true;
                    }
                    else if (stream.Position >= stream.Length)
                    {
                        _exists = false;
                        return;
                    }
                    else
                    {
                        stream.Position += chunk.Size;
                    }
                }

                // Load the WAVE format header
                ProcessFmtChunk(reader, chunk.Size);
                // Walks the chunks after fmt until the position reaches _riffSize, recording any
                // LIST/INFO and id3 chunks. A zero size, which WaveChunkHeader also reports when
                // the stream runs out, ends the walk.
                while (stream.Position < _riffSize)
                {
                    WaveChunkHeader nextChunk = new WaveChunkHeader();
                    nextChunk.LoadFromStream(reader);
                    if (nextChunk.Size == 0)
                    {
                        break;
                    }

                    // A header whose first char is NUL was read starting at the pad byte after an
                    // odd-sized chunk. Stepping back 7 of the 8 bytes rereads it one byte later:
                    // with 5 data bytes at 100–104 and the pad at 105, the bad read starts at 105
                    // and the reread starts at 106.
                    if (nextChunk.Header[0] == 0)
                    {
                        stream.Position -= 7;
                        nextChunk.LoadFromStream(reader);
                    }

                    if (nextChunk.Header == LIST_ID)
                    {
                        ProcessListChunk(reader, nextChunk.Size);
                    }
                    else if (nextChunk.Header.TrimEnd().Equals("id3", StringComparison.OrdinalIgnoreCase))
                    {
                        Id3Position = stream.Position;
                        Id3Size = nextChunk.Size;
                        reader.BaseStream.Position += Id3Size;
                    }
                    else
                    {
                        reader.BaseStream.Position += nextChunk.Size;
                    }
                }

                // When the first pass found no LIST/INFO chunk, the whole chunk list is scanned
                // again from offset 0, bounded by the stream length instead of _riffSize.
                if (ListPosition == 0)
                {
                    RereadChunksWhenListIsNotFound(stream, reader);
                }
            }
            catch (IOException )
            {
                // EndOfStreamException derives from IOException, so a read past the end also lands
                // here; _validHeader and any values already read stay as they were.
                _exists = false;
            }
        }

        /// <summary>
        /// Repeats the chunk walk from right after the 12-byte RIFF header, so chunks before fmt
        /// are checked too. It stops 4 bytes short of the stream's end or at a zero size. Because
        /// it rereads the header, _riffSize and _validHeader are set again.
        /// </summary>
        private void RereadChunksWhenListIsNotFound(Stream stream, BinaryReader reader)
        {
            stream.Position = 0;
            ReadRiffHeader(reader);
            while (stream.Position < stream.Length - 4)
            {
                WaveChunkHeader chunk = new WaveChunkHeader();
                chunk.LoadFromStream(reader);
                if (chunk.Size == 0)
                {
                    break;
                }

                if (chunk.Header[0] == 0)
                {
                    stream.Position -= 7;
                    chunk.LoadFromStream(reader);
                }

                if (chunk.Header == LIST_ID)
                {
                    ProcessListChunk(reader, chunk.Size);
                }
                else if (chunk.Header.TrimEnd().Equals("id3", StringComparison.OrdinalIgnoreCase))
                {
                    Id3Position = stream.Position;
                    Id3Size = chunk.Size;
                    reader.BaseStream.Position += Id3Size;
                }
                else
                {
                    reader.BaseStream.Position += chunk.Size;
                }
            }
        }

        public string Version => "WAVE format";

        public bool IsVbr => false;

        public byte Channels => (byte)_fmtChunk.NumberOfChannels;

        public bool Exists
        {
            get => _exists;
            set => _exists = value;
        }

        public int BitsPerSample => (int)_fmtChunk.BitsPerSample;

        /// <summary>
        /// Returns the RIFF size field, not the length of the file on disk.
        /// </summary>
        public long FileSize => _riffSize;

        /// <summary>
        /// Kilobits per second from the fmt fields, truncated to an int.
        /// </summary>
        public int Bitrate => (int)_fmtChunk.Bitrate;

        /// <summary>
        /// Whole seconds from the RIFF size divided by the average bytes per second; a size of
        /// 1,764,000 at 176,400 bytes per second gives 10. With a rate of 0 it returns 0 instead of
        /// dividing.
        /// </summary>
        public long Duration
        {
            get
            {
                if (_fmtChunk.AverageBytesPerSecond > 0)
                {
                    return _riffSize / _fmtChunk.AverageBytesPerSecond;
                }

                return 0;
            }
        }

        public int SampleRate => _fmtChunk.SampleRate;

        public string ProfileName => _fmtChunk.CompressionName;

        public long Filetime => _fileTime;
        public string Filetype => @"WAV";

        public string Filename => _filename;

        public bool IsValid => _validHeader;

        public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
        {
            
        }
        
        /// <summary>
        /// Copies the chunks into a temporary file and puts waveTag in place of the content of each
        /// LIST/INFO chunk it meets, or appends one LIST/INFO chunk at the end when none was met.
        /// It then sets the RIFF size and moves the temp file over the original. An invalid RIFF
        /// header makes it return without touching the original.
        /// </summary>
        public void SaveTagOld(string filename, WaveTag waveTag, bool updateFileTime, bool changedReadOnlyAttribute,
            IValviDexLogger log)
        {
            string tempFileName = Path.GetTempFileName();
            bool listFrameSaved = false;
            using FileStream destStream = new FileStream(tempFileName, FileMode.Create);
            using FileStream sourceStream = new FileStream(filename, FileMode.Open);
            using (BinaryWriter writer = new BinaryWriter(destStream, Encoding.UTF8, true))
            {
                using BinaryReader reader = new BinaryReader(sourceStream, Encoding.UTF8, true);
                ReadRiffHeader(reader);
                if (!_validHeader)
                {
                    return;
                }
                
                WriteRiffHeader(writer);
                
                while (sourceStream.Position < _riffSize)
                {
                    WaveChunkHeader chunk = new WaveChunkHeader();
                    chunk.LoadFromStream(reader);
                    if (chunk.Size == 0)
                    {
                        break;
                    }

                    // The pad byte left by an odd-sized chunk is not skipped on copy, so it is
                    // stepped over here on the next header read.
                    StepOverPadByte(ref chunk, reader);

                    // An id that does not start with a letter ends the copy. Chunks after it are
                    // not written, and a LIST/INFO chunk is still appended if none was written
                    // before.
                    if (!chunk.IsValidHeader)
                    {
                        log?.Info($"Unknown header read: {chunk.Header}. Saving aborted: {destStream.Length} written");
                        break;
                    }
                    
                    // Any chunk other than LIST is copied as header and data, plus a zero pad byte
                    // when its size is odd.
                    if (chunk.Header != LIST_ID)
                    {
                        chunk.SaveToStream(writer);
                        byte[] contents = ReadChunkContents(sourceStream, chunk.Size);
                        destStream.Write(contents, 0, contents.Length);
                        WritePadByte(destStream, chunk.Size);
                    }
                    else
                    {
                        byte[] header = new byte[4];
                        sourceStream.ReadExactly(header, 0, header.Length);
                        string headerText = Encoding.ASCII.GetString(header);

                        if (string.Equals(headerText, INFO_ID))
                        {
                            // Overwrite existing LIST/INFO frame
                            sourceStream.Position -= 4;
                            headerText = LIST_ID;
                            header = Encoding.ASCII.GetBytes(headerText);
                            destStream.Write(header, 0, header.Length);
                            // The written size also counts the 4 bytes of "INFO".
                            int listSize = (int)waveTag.Size + 4;
                            writer.Write(listSize);
                            headerText = INFO_ID;
                            header = Encoding.ASCII.GetBytes(headerText);
                            destStream.Write(header, 0, header.Length);
                            waveTag.SaveToStream(destStream);
                            // The stream was moved back to the start of the LIST data, so adding
                            // the size skips the old INFO content.
                            sourceStream.Position += chunk.Size;
                            listFrameSaved = true;
                        }
                        else
                        {
                            // Copy chunk
                            sourceStream.Position -= 4;
                            chunk.SaveToStream(writer);
                            byte[] contents = ReadChunkContents(sourceStream, chunk.Size);
                            destStream.Write(contents, 0, contents.Length);
                            WritePadByte(destStream, chunk.Size);
                        }
                    }
                }

                if (!listFrameSaved)
                {
                    string headerText = LIST_ID;
                    byte[] header = Encoding.ASCII.GetBytes(headerText);
                    destStream.Write(header, 0, header.Length);
                    // The size counts the 4 bytes of "INFO" plus the tag, so a 100-byte tag gives
                    // 104.
                    int listSize = (int)waveTag.Size + 4;
                    writer.Write(listSize);
                    headerText = INFO_ID;
                    header = Encoding.ASCII.GetBytes(headerText);
                    destStream.Write(header, 0, header.Length);
                    waveTag.SaveToStream(destStream);
                }

                // The RIFF size counts everything after the first 8 bytes and is written at offset
                // 4 over the zero placeholder.
                _riffSize = (uint)destStream.Length - 8;
                destStream.Position = 4;
                writer.Write(_riffSize);
            }

            destStream.Close();
            sourceStream.Close();
            // The creation and last write times are copied to the temp file, and a failure to set
            // them is ignored.
            if (!updateFileTime)
            {
                // Maintain write time
                var creationTime = File.GetCreationTime(filename);
                try
                {
                    File.SetCreationTime(tempFileName, creationTime);
                    File.SetLastWriteTime(tempFileName, File.GetLastWriteTime(filename));
                }
                catch (Exception)
                {
                }
            }

            // The original is deleted, and deleted again if it still exists, before the move;
            // File.Move throws when the target name is still taken.
            File.Delete(filename);
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            File.Move(tempFileName, filename);

            // The read-only attribute is added again only when changedReadOnlyAttribute is true.
            if (changedReadOnlyAttribute)
            {
                ValviDexHelpers.AddReadOnlyAttribute(filename);
            }
        }

        /// <summary>
        /// Writes only the 4 ASCII bytes of a chunk id, with no size.
        /// </summary>
        private static void WriteKey(string key, FileStream stream)
        {
            byte[] header = Encoding.ASCII.GetBytes(key);
            stream.Write(header, 0, header.Length);
        }

        /// <summary>
        /// Walks the chunks after the RIFF header and maps each id to the offset of its 8-byte
        /// header and its size including that header. A data chunk with its header at 36 and a size
        /// of 1000 is stored as (36, 1008). A later chunk with the same id replaces an earlier one,
        /// and the stream is left wherever the walk stopped.
        /// </summary>
        private Dictionary<string, WaveWriteChunk> GetChunkLookup(FileStream sourceStream)
        {
            Dictionary<string, WaveWriteChunk> lookup = new();
            using BinaryReader reader = new BinaryReader(sourceStream, Encoding.UTF8, true);
            ReadRiffHeader(reader);
            while (sourceStream.Position < _riffSize)
            {
                WaveChunkHeader chunk = new WaveChunkHeader();
                chunk.LoadFromStream(reader);
                if (chunk.Size == 0)
                {
                    break;
                }

                if (chunk.Header[0] == 0)
                {
                    sourceStream.Position -= 7;
                    chunk.LoadFromStream(reader);
                }
                
                lookup[chunk.Header] = new WaveWriteChunk(sourceStream.Position - 8,
                    chunk.Size + 8);
                reader.BaseStream.Position += chunk.Size;
            }

            return lookup;
        }

        /// <summary>
        /// Copies the chunk's header and data bytes as one block from the recorded offset, so the
        /// size field is copied unchanged.
        /// </summary>
        private static void CopyChunk(WaveWriteChunk chunk, FileStream sourceStream, FileStream destStream)
        {
            sourceStream.Position = chunk.Position;
            byte[] contents = ReadChunkContents(sourceStream, chunk.Size);
            destStream.Write(contents, 0, contents.Length);
        }

        /// <summary>
        /// A negative size, or one larger than what remains after the current position, throws
        /// EndOfStreamException before anything is allocated.
        /// </summary>
        private static byte[] ReadChunkContents(Stream source, long size)
        {
            if (size < 0 || size > source.Length - source.Position)
            {
                throw new EndOfStreamException();
            }

            byte[] contents = new byte[size];
            source.ReadExactly(contents, 0, contents.Length);
            return contents;
        }

        /// <summary>
        /// A header read with a leading zero byte began at the pad byte after an odd-sized chunk, so
        /// it is read again one byte later.
        /// </summary>
        private static void StepOverPadByte(ref WaveChunkHeader chunk, BinaryReader reader)
        {
            // The header is a struct, so it is passed by ref for the reread to reach the caller's
            // copy.
            if (chunk.Header[0] == 0)
            {
                reader.BaseStream.Position -= 7;
                chunk.LoadFromStream(reader);
            }
        }

        /// <summary>
        /// Writes the pad byte that follows an odd-sized chunk.
        /// </summary>
        private static void WritePadByte(Stream dest, long size)
        {
            // Keeps chunks at even offsets: a size of 7 gets one zero byte, and a size of 8 gets
            // none.
            if ((size & 1) == 1)
            {
                dest.WriteByte(0);
            }
        }

        /// <summary>
        /// Builds a new file from only the fmt and data chunks of the source. A LIST/INFO chunk
        /// holding waveTag and an id3 chunk holding the bytes of the id3V2Cache file follow them,
        /// and every other source chunk is dropped. If GetChunkLookup finds no fmt or no data
        /// chunk, it logs an error and returns before the original is touched.
        /// </summary>
        public void SaveTag(string filename, WaveTag waveTag, bool updateFileTime, 
            bool changedReadOnlyAttribute, IValviDexLogger log, string id3V2Cache)
        {
            string tempFileName = Path.GetTempFileName();
            using FileStream destStream = new FileStream(tempFileName, FileMode.Create);
            using FileStream sourceStream = new FileStream(filename, FileMode.Open);
            
            Dictionary<string, WaveWriteChunk> chunkLookup = GetChunkLookup(sourceStream);
            if (!chunkLookup.ContainsKey(FMT_ID))
            {
                log?.Error("No FMT chunk found in WAVE file. Cannot save tag.");
                return;
            }

            if (!chunkLookup.ContainsKey(DATA_ID))
            {
                log?.Error("No data chunk found in WAVE file. Cannot save tag.");
                return;
            }
            
            var bytes = File.ReadAllBytes(id3V2Cache);

            // GetChunkLookup left the stream mid-file, so it is rewound for ReadRiffHeader.
            sourceStream.Position = 0;
            using (BinaryWriter writer = new BinaryWriter(destStream, Encoding.UTF8, true))
            {
                using BinaryReader reader = new BinaryReader(sourceStream, Encoding.UTF8, true);
                ReadRiffHeader(reader);
                if (!_validHeader)
                {
                    return;
                }
                
                WriteRiffHeader(writer);
                CopyChunk(chunkLookup[FMT_ID], sourceStream, destStream);
                CopyChunk(chunkLookup[DATA_ID], sourceStream, destStream);

                WriteKey(LIST_ID, destStream);
                // The LIST size counts the tag plus the 4 bytes of "INFO".
                int listSize = (int)waveTag.Size;
                listSize += 4;
                writer.Write(listSize);
                WriteKey(INFO_ID, destStream);
                waveTag.SaveToStream(destStream);
                
                WriteKey(ID3_ID, destStream);
                // The id3 size field is the byte count of the cached tag file.
                writer.Write(bytes.Length);
                destStream.Write(bytes, 0, bytes.Length);

                _riffSize = (uint)destStream.Length - 8;
                destStream.Position = 4;
                writer.Write(_riffSize);
            }

            destStream.Close();
            sourceStream.Close();
            if (!updateFileTime)
            {
                // Maintain write time
                var creationTime = File.GetCreationTime(filename);
                try
                {
                    File.SetCreationTime(tempFileName, creationTime);
                    File.SetLastWriteTime(tempFileName, File.GetLastWriteTime(filename));
                }
                catch (Exception)
                {
                }
            }

            File.Delete(filename);
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            File.Move(tempFileName, filename);

            if (changedReadOnlyAttribute)
            {
                ValviDexHelpers.AddReadOnlyAttribute(filename);
            }
        }

        /// <summary>
        /// Offset of a chunk's 8-byte header in the source and the chunk's size including that
        /// header.
        /// </summary>
        private record WaveWriteChunk(long Position, long Size);
        
        /// <summary>
        /// Copies all chunks except LIST chunks of type "INFO" into a temporary file, patches the
        /// RIFF size and moves the file over the original. Unlike the save methods, it neither
        /// keeps file times nor sets a read-only attribute.
        /// </summary>
        public void DeleteWaveTagOld(string filename)
        {
            string tempFileName = Path.GetTempFileName();

            using (FileStream destStream = new FileStream(tempFileName,  FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (FileStream sourceStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            using (BinaryWriter writer = new BinaryWriter(destStream))
            {
                using BinaryReader reader = new BinaryReader(sourceStream, Encoding.UTF8, true);
                ReadRiffHeader(reader);
                if (!_validHeader)
                {
                    return;
                }
                
                WriteRiffHeader(writer);
                while (sourceStream.Position < _riffSize)
                {
                    WaveChunkHeader chunk = new WaveChunkHeader();
                    chunk.LoadFromStream(reader);
                    if (chunk.Size == 0)
                    {
                        break;
                    }

                    StepOverPadByte(ref chunk, reader);

                    if (chunk.Header != LIST_ID)
                    {
                        // Copy chunk
                        chunk.SaveToStream(writer);
                        byte[] contents = ReadChunkContents(sourceStream, chunk.Size);
                        destStream.Write(contents, 0, contents.Length);
                        WritePadByte(destStream, chunk.Size);
                    }
                    else
                    {
                        string headerText;
                        byte[] header = new byte[4];
                        sourceStream.ReadExactly(header, 0, header.Length);
                        headerText = Encoding.ASCII.GetString(header);

                        if (string.Equals(headerText, INFO_ID))
                        {
                            // Skip list frame to delete it
                            sourceStream.Position -= 4;
                            sourceStream.Position += chunk.Size;
                        }
                        else
                        {
                            // Copy chunk
                            sourceStream.Position -= 4;
                            chunk.SaveToStream(writer);
                            byte[] contents = ReadChunkContents(sourceStream, chunk.Size);
                            destStream.Write(contents, 0, contents.Length);
                            WritePadByte(destStream, chunk.Size);
                        }
                    }
                }

                _riffSize = (uint)destStream.Length - 8;
                destStream.Position = 4;
                writer.Write(_riffSize);
            }
            // Runs after the using block has disposed both streams, so neither file is still open
            // during the delete and move.
            File.Delete(filename);
            File.Move(tempFileName, filename);
        }
        
        /// <summary>
        /// Copies the RIFF header and every chunk except LIST and id3 chunks, matched ignoring
        /// case, into a temporary file. The header's id and form type are not checked. It walks to
        /// the end of the stream rather than to the RIFF size, and a failed delete or move is
        /// logged instead of thrown.
        /// </summary>
        public static void DeleteWaveTag(string filename, IValviDexLogger log)
        {
            string tempFileName = Path.GetTempFileName();

            using FileStream sourceStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            using var destStream = new FileStream(tempFileName, FileMode.Create, FileAccess.Write);
            using var sourceReader = new BinaryReader(sourceStream, Encoding.ASCII);
            using var destWriter = new BinaryWriter(destStream, Encoding.ASCII);
            // Copy RIFF header
            char[] riffHeader = sourceReader.ReadChars(4);
            sourceReader.ReadInt32(); // RIFF size, rewritten below
            char[] fileType = sourceReader.ReadChars(4);
            destWriter.Write(riffHeader);
            destWriter.Write(0); // Placeholder for chunk size
            destWriter.Write(fileType);

            var comparison = StringComparison.CurrentCultureIgnoreCase;
            while (sourceStream.Position < sourceStream.Length)
            {
                var chunkId = new string(sourceReader.ReadChars(4));
                int size = sourceReader.ReadInt32();
                // A size with its top bit set reads as negative and is rejected rather than moving
                // the position backwards.
                if (size < 0)
                {
                    throw new InvalidDataException("Invalid chunk size in WAVE file.");
                }
                long curPos = sourceStream.Position;

                if (chunkId.Equals(LIST_ID, comparison) || chunkId.Equals(ID3_ID, comparison))
                {
                    sourceStream.Position += size;
                    if ((size & 0x01) == 0x01)
                        sourceStream.Position += 1;
                }
                else
                {
                    destWriter.Write(Encoding.ASCII.GetBytes(chunkId));
                    destWriter.Write(size);
                    // Reads at most what remains in the stream, so a chunk claiming more than the
                    // file holds is copied short while its size field is written unchanged.
                    byte[] data = sourceReader.ReadBytes((int)Math.Min(size, sourceStream.Length - sourceStream.Position));
                    destWriter.Write(data);
                    if ((size & 0x01) == 0x01)
                    {
                        // Pad byte is allowed but not subject to the ckSize
                        destWriter.Write(sourceReader.ReadByte());
                    }
                }
                // Whichever branch ran, the position is set from curPos, so each chunk is passed
                // by exactly its size plus one pad byte when the size is odd.
                sourceStream.Position = curPos + size;
                // Skip pad byte if size is odd.
                if ((size & 0x01) == 0x01)
                {
                    sourceStream.Position += 1;
                }
            }

            // The RIFF size is the output length minus 8; for a 1,000,044-byte output, 1,000,036
            // is written at offset 4.
            var newFileSize = destStream.Length;
            destStream.Position = 4;
            destWriter.Write((int)(newFileSize - 8));

            // Finalize
            destWriter.Close();
            // Closing the reader and the writer also closes their streams, so both files are
            // released before the delete and move.
            sourceReader.Close();
            try
            {
                File.Delete(filename);
                File.Move(tempFileName, filename);
            }
            catch (Exception ex)
            {
                log?.Error("Unable to remove tags for file " + filename + ", " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Mutable 8-byte chunk header: a 4-char id and a little-endian uint size.
    /// </summary>
    public struct WaveChunkHeader
    {
        public string Header;
        public uint Size;

        /// <summary>
        /// On EndOfStreamException only Size is set to 0, and callers treat that as the end of the
        /// chunk list. Header keeps what ReadChars returned, which can be shorter than 4 chars at
        /// the end of the stream.
        /// </summary>
        public void LoadFromStream(BinaryReader reader)
        {
            try
            {
                Header = new string(reader.ReadChars(4));
                Size = reader.ReadUInt32();
            }
            catch (EndOfStreamException )
            {
                Size = 0;
            }
        }

        /// <summary>
        /// Accepts only the letters A to Z in either case, after upper-casing with the invariant
        /// culture; digits, spaces and NUL fail.
        /// </summary>
        private static bool IsValidChar(char c)
        {
            var chr = c.ToString().ToUpperInvariant();
            return (chr[0] >= 'A') && (chr[0] <= 'Z');
        }

        /// <summary>
        /// Only the first char is checked, so "data" and "LIST" pass while an id starting with NUL
        /// or a digit fails.
        /// </summary>
        public readonly bool IsValidHeader => !string.IsNullOrEmpty(Header) && IsValidChar(Header![0]);

        /// <summary>
        /// Writes the id as ASCII bytes and then the size as 4 bytes, so a 4-char id gives an
        /// 8-byte header.
        /// </summary>
        public readonly void SaveToStream(BinaryWriter writer)
        {
            var header = Encoding.ASCII.GetBytes(Header);
            writer.Write(header, 0, header.Length);
            writer.Write(Size);
        }
    }

    /// <summary>
    /// Holds the first 16 bytes of a fmt chunk, read in file order, with the 16-bit fields widened
    /// to uint.
    /// </summary>
    public class WaveFmtHeader
    {
        public uint CompressionCode;
        public uint NumberOfChannels;
        public int SampleRate;
        public int AverageBytesPerSecond;
        public uint BlockAlign;
        public uint BitsPerSample;

        public void LoadFromStream(BinaryReader reader)
        {
            CompressionCode = reader.ReadUInt16();
            NumberOfChannels = reader.ReadUInt16();
            SampleRate = reader.ReadInt32();
            AverageBytesPerSecond = reader.ReadInt32();
            BlockAlign = reader.ReadUInt16();
            BitsPerSample = reader.ReadUInt16();
        }

        /// <summary>
        /// Maps the format code to a name; any unlisted code gives "Unknown".
        /// </summary>
        public string CompressionName => CompressionCode switch
        {
            0x0001 => @"PCM/uncompressed",
            0x0002 => @"Microsoft ADPCM",
            0x0006 => @"ITU G.711 a-law",
            0x0007 => @"ITU G.711 mu-law",
            0x0011 => @"IMA ADPCM",
            0x0014 => @"ITU G.723 ADPCM (Yamaha)",
            0x0031 => @"GSM 6.10",
            0x0040 => @"ITU G.721 ADPCM",
            0x0050 => @"MPEG",
            0xFFFF => @"Experimental",
            _ => @"Unknown"
        };

        /// <summary>
        /// Returns null for any channel count other than 1 or 2.
        /// </summary>
        public string ChannelsString
        {
            get
            {
                return NumberOfChannels switch
                {
                    (0x01) => "Mono",
                    (0x02) => "Stereo",
                    _ => null
                };
            }
        }

        /// <summary>
        /// Bytes per second times 8 over 1000 gives kilobits per second; 176,400 bytes per second
        /// gives 1411.2.
        /// </summary>
        public double Bitrate => AverageBytesPerSecond * 8d / 1000d;
    }
}
