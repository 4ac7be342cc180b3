/*
 * Reads an AIFF or AIFC file in two passes, and writes or strips a trailing ID3 chunk.
 * LoadFromStream checks the FORM header and walks the chunk list from the stream it is given until
 * it reaches a chunk whose name begins with ID3, then records where that chunk starts. It then
 * calls AiffParser, which reopens the file by path, for channels, rates and duration. SaveTags and
 * ClearTags each load a fresh instance first and use its Id3V2Offset, HasId3V2 and Id3IsLastChunk
 * to decide where to write or where to cut the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Helpers;

namespace ZalreLia.AudioFormats.Aiff;

/// <summary>
/// Version and Filetype are always "AIFF", even when the form type read is AIFC, and IsVbr is
/// always false.
/// </summary>
public class AiffAudioFile : IAudioFile
{
    /// <summary>
    /// Holds chunk names in the order the walk in LoadFromStream finds them; the walk stops right
    /// after recording an ID3 chunk, so that chunk, when found, is always the last entry.
    /// </summary>
    private readonly List<string> _chunks = [];
    /// <summary>
    /// Where the found ID3 chunk ends, its pad byte included; compared with the file size to tell
    /// whether any chunk follows the tag.
    /// </summary>
    private long _id3ChunkEnd;
    private byte _channels;
    private readonly long _frames;
    private readonly short _sampleSize;
    private int _bitsPerSample;
    private int _bitrate;
    /// <summary>
    /// Whole seconds, cut down from the parser's TimeSpan, so 3.9 s is stored as 3.
    /// </summary>
    private long _duration;
    private int _sampleRate;
    private string _profileName;
    private string _filename;
    /// <summary>
    /// Taken from the file system by path as a Windows file time, not from the stream.
    /// </summary>
    private long _fileTime;
    private long _fileSize;

    public string Version => "AIFF";
    public bool IsVbr => false;
    public byte Channels => _channels;
    public bool Exists { get; set; }
    public int BitsPerSample => _bitsPerSample;
    public long FileSize => _fileSize;
    public int Bitrate => _bitrate;
    public long Duration => _duration;
    public int SampleRate => _sampleRate;
    public string ProfileName => _profileName;
    public long Filetime => _fileTime;
    public string Filetype => "AIFF";
    public string Filename => _filename;
    public bool IsValid { get; private set; }

    /// <summary>
    /// -1 after a load that finds no ID3 chunk; otherwise the position of the chunk's 8-byte
    /// name-and-size header, not of the tag data after it.
    /// </summary>
    public long Id3V2Offset { get; set; }

    public bool HasId3V2 { get; set; }

    /// <summary>
    /// True when an ID3 chunk was found and nothing follows it in the file; a tag that lies
    /// before the sound data is not the last chunk, so SaveTags and ClearTags leave such a file
    /// as it is.
    /// </summary>
    public bool Id3IsLastChunk => HasId3V2 && _id3ChunkEnd >= _fileSize;

    /// <summary>
    /// Reads the first four bytes as a big-endian size: 00 00 01 02 gives 258. The result is an
    /// int, so a first byte of 0x80 or more gives a negative value.
    /// </summary>
    public static int GetSizeFromBuf(byte[] data)
    {
        return (data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
    }

    /// <summary>
    /// The walk always starts at position 0 of the given stream, whatever offset is passed; the tag
    /// state is reset first so a reused instance carries nothing over.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, int offset = 0)
    {
        try
        {
            Exists = false;
            _filename = filename;
            // The file time comes from the path, so stream and filename must refer to the same
            // file.
            _fileTime = File.GetLastWriteTime(filename).ToFileTime();
            _fileSize = stream.Length;
            Id3V2Offset = -1;
            HasId3V2 = false;
            _chunks.Clear();
            stream.Position = 0;

            byte[] buffer = new byte[4];
            stream.ReadExactly(buffer, 0, 4);
            string formHeader = Encoding.ASCII.GetString(buffer);
            // IsValid is set by each header check in turn; an early return leaves Exists false.
            IsValid = formHeader.Equals("FORM"); // Container
            if (!IsValid)
            {
                return;
            }

            stream.ReadExactly(buffer, 0, 4); // Container length
            GetSizeFromBuf(buffer);
            stream.ReadExactly(buffer, 0, 4);
            string type = Encoding.ASCII.GetString(buffer);
            IsValid = type.Equals("AIFF") || type.Equals("AIFC");
            if (!IsValid)
            {
                return;
            }

            while (stream.Position < stream.Length)
            {
                AiffChunk chunk = new();
                // If fewer than eight bytes remain, ReadExactly throws EndOfStreamException, an
                // IOException, so the outer catch sets Exists to false and leaves IsValid as it
                // was.
                chunk.LoadFromStream(stream);
                // Stops on zero-filled padding or on a size that runs past the end: at position
                // 100 with size 50 in a 120-byte stream, 150 > 120, so the walk ends there.
                if (chunk.ChunkName == "\0\0\0\0" || chunk.ChunkName.Contains("\0\0\0") || chunk.Size < 0 || stream.Position + chunk.Size > stream.Length)
                {
                    break; // error or EOF
                }

                _chunks.Add(chunk.ChunkName);
                if (chunk.ChunkName.StartsWith("ID3"))
                {
                    // The position is just past the 8-byte header, so subtracting 8 points at the
                    // chunk name; SaveTags writes its new chunk from that point.
                    Id3V2Offset = stream.Position - 8;
                    _id3ChunkEnd = stream.Position + chunk.Size + (chunk.Size % 2);
                    HasId3V2 = true;
                    break;
                }

                // A chunk of odd size is followed by a pad byte.
                stream.Position += chunk.Size + (chunk.Size % 2);
            }

            try
            {
                // AiffParser opens its own read-only stream by path; any exception from it,
                // including FileNotFoundException, ends in the inner catch.
                AiffParser.AiffInfo info = AiffParser.GetProperties(filename);
                // A zero duration, from zero frames or a sample rate decoded as 0, counts as
                // invalid even when the parser found COMM.
                if (!info.IsValid || info.Duration == TimeSpan.Zero)
                {
                    IsValid = false;
                    Exists = false;
                    return;
                }

                _channels = (byte)info.Channels;
                _bitrate = info.BitRateKbps;
                _bitsPerSample = info.BitsPerSample;
                _sampleRate = (int)info.SampleRate;
                _profileName = string.Empty;
                _duration = (long)info.Duration.TotalSeconds;
                Exists = true;
            }
            catch
            {
                IsValid = false;
                Exists = false;
            }
        }
        catch (IOException)
        {
            Exists = false;
        }
    }

    public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
    {
        // We only add an offset to a tag - so we do not need to overwrite boundaries.
    }

    /// <summary>
    /// Writes the whole content of cacheFilename as an "ID3 " chunk into filename: over the found
    /// ID3 chunk when it is the last chunk, or at the end of the file when there is none.
    /// </summary>
    public static void SaveTags(string filename, string cacheFilename)
    {
        bool hasID3Tag;
        bool id3tagLastChunk;
        long id3Offset;
        long length;
        using (FileStream readStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
        {
            // The read stream is closed before the write stream opens, so the same file is never
            // open twice.
            AiffAudioFile file = new();
            file.LoadFromStream(readStream, filename);
            hasID3Tag = file.HasId3V2;
            id3Offset = file.HasId3V2 ? file.Id3V2Offset : 0;
            id3tagLastChunk = file.Id3IsLastChunk;
            length = readStream.Length;
        }

        // pos stays 0 to mean "write nothing". Example: a tag at 5000 gives pos 5000; no tag in a
        // 90000-byte file gives pos 90000.
        long pos = 0;
        if (hasID3Tag && id3tagLastChunk)
        {
            pos = id3Offset;
        }
        else if (!hasID3Tag)
        {
            pos = length;
        }

        // No real chunk can start at 0, because the FORM header takes the first 12 bytes, so 0 is
        // free to mean "skip".
        if (pos != 0)
        {
            using MemoryStream bufferStream = new();
            // The whole cache file is held in memory before it is copied.
            using (FileStream readStream = new FileStream(cacheFilename, FileMode.Open, FileAccess.Read))
            {
                readStream.CopyTo(bufferStream);
            }

            using FileStream writeStream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite);
            writeStream.Position = pos;
            // The name ends in a space so it is exactly four bytes and still matches the
            // StartsWith("ID3") test in LoadFromStream.
            writeStream.Write([(byte)'I', (byte)'D', (byte)'3', (byte)' '], 0, 4);
            ValviDexHelpers.WriteSize(writeStream, (int)bufferStream.Length);
            byte[] buffer = new byte[bufferStream.Length];
            bufferStream.Position = 0;
            bufferStream.ReadExactly(buffer, 0, (int)bufferStream.Length);
            writeStream.Write(buffer, 0, buffer.Length);
            // Cut what is left of a larger old tag and make the FORM size match the file.
            writeStream.SetLength(writeStream.Position);
            writeStream.Position = 4;
            ValviDexHelpers.WriteSize(writeStream, (int)writeStream.Length - 8);
        }
    }

    /// <summary>
    /// Cuts the file at the start of the ID3 chunk's header when that chunk is the last one; a
    /// file with no ID3 chunk, or with chunks after it, is left as it is.
    /// </summary>
    public static void ClearTags(string filename)
    {
        bool hasID3Tag;
        bool id3tagLastChunk;
        long id3Offset;
        long length;
        using (FileStream readStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
        {
            AiffAudioFile file = new();
            file.LoadFromStream(readStream, filename);
            hasID3Tag = file.HasId3V2;
            id3Offset = file.HasId3V2 ? file.Id3V2Offset : 0;
            id3tagLastChunk = file.Id3IsLastChunk;
            length = readStream.Length;
        }

        using FileStream stream = new FileStream(filename, FileMode.Open);
        if (hasID3Tag && id3tagLastChunk)
        {
            stream.Position = 0;
            // length - (length - id3Offset) equals id3Offset: a 90000-byte file with the tag at
            // 85000 becomes 85000 bytes long.
            long newLength = length - (length - id3Offset);
            stream.SetLength(newLength);
            stream.Position = 4;
            ValviDexHelpers.WriteSize(stream, (int)newLength - 8);
        }
    }

    #region Private Class

    /// <summary>
    /// Reads one 8-byte chunk header, a four-character ASCII name and a big-endian size decoded as
    /// in GetSizeFromBuf, and leaves the stream at the start of the chunk body.
    /// </summary>
    private class AiffChunk
    {
        public int Size { get; private set; }
        public string ChunkName { get; private set; }

        public void LoadFromStream(Stream stream)
        {
            byte[] buffer = new byte[4];
            stream.ReadExactly(buffer, 0, 4);
            ChunkName = Encoding.ASCII.GetString(buffer);
            stream.ReadExactly(buffer, 0, 4);
            Size = (buffer[0] << 24) | (buffer[1] << 16) | (buffer[2] << 8) | buffer[3];
        }
    }

    #endregion 
}
