/*
 * Reads the audio properties of an MPEG audio stream (Layer I, II or III) from the frame header
 * found at a given offset, normally the size of the leading ID3v2 tag. The search is anchored:
 * a header that does not start within the first few bytes after the offset is not looked for
 * further on, so IMAudioFile can tell that a second ID3v2 block sits there. TagLibSharp parses the
 * header and its Xing or VBRI header, which give the duration and average bitrate of a VBR
 * stream; a constant-bitrate stream is timed from the bytes after the offset.
 */
using System.IO;
using TagLib;
using TagLib.Mpeg;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.AudioFormats.Mpeg;

/// <summary>
/// MPEG audio properties. Channels holds the MPEG channel mode (0 stereo, 1 joint stereo, 2 dual
/// channel, 3 mono), the order of <see cref="IAudioFile.ChannelType"/>, not a channel count.
/// </summary>
public class MpegAudioFile : IAudioFile
{
    /// <summary>
    /// A frame header must start within this many bytes of the offset. IMAudioFile retries behind
    /// a second ID3v2 block 10 bytes before that block's end, so the window must exceed 10; a
    /// much wider one would run past a second ID3v2 block into the frames behind it.
    /// </summary>
    private const int MAX_HEADER_DISTANCE = 16;

    public string Version { get; private set; } = string.Empty;
    public bool IsVbr { get; private set; }
    public byte Channels { get; private set; }
    public bool Exists { get; set; }
    /// <summary>
    /// Always 0: MPEG audio has no fixed sample size.
    /// </summary>
    public int BitsPerSample => 0;
    /// <summary>
    /// The length of the whole file, tags included.
    /// </summary>
    public long FileSize { get; private set; }
    public int Bitrate { get; private set; }
    public long Duration { get; private set; }
    public int SampleRate { get; private set; }
    public string ProfileName { get; private set; } = string.Empty;
    public long Filetime { get; private set; }
    public string Filetype => "MPEG";
    public string Filename { get; private set; } = string.Empty;
    public bool IsValid { get; private set; }

    /// <summary>
    /// Sets Exists and IsValid only when a frame header starts at offset (or within
    /// MAX_HEADER_DISTANCE bytes of it); otherwise both are false and the other properties keep
    /// their old values. The stream is left open.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, int offset = 0)
    {
        Exists = false;
        IsValid = false;
        try
        {
            // The TagLib file only wraps the caller's stream for the header search; closing it
            // leaves that stream open.
            using var file = new HeaderReader(new CallerStream(filename, stream));
            file.Mode = TagLib.File.AccessMode.Read;
            if (!AudioHeader.Find(out var header, file, offset, MAX_HEADER_DISTANCE))
            {
                return;
            }

            // Without a Xing or VBRI header TagLib times the stream from this length, so a
            // 160,000-byte stream at 128 kbit/s gives 10 s.
            header.SetStreamLength(stream.Length - offset);
            IsVbr = header.XingHeader.Present || header.VBRIHeader.Present;
            Channels = (byte)header.ChannelMode;
            // Bitrate is the Xing or VBRI average for VBR streams, else the frame's bitrate.
            Bitrate = header.AudioBitrate;
            // Fractional seconds are truncated, so 2.66 s reports 2.
            Duration = (long)header.Duration.TotalSeconds;
            SampleRate = header.AudioSampleRate;
            Version = $"MPEG {VersionText(header.Version)} Layer {header.AudioLayer}";
            ProfileName = header.Description;
            FileSize = stream.Length;
            Filetime = System.IO.File.GetLastWriteTime(filename).ToFileTime();
            Filename = filename;
            Exists = true;
            IsValid = true;
        }
        catch (IOException)
        {
            IsValid = false;
        }
    }

    /// <summary>
    /// Does nothing: the bitrate is taken from the frames themselves, so tag sizes do not change
    /// it.
    /// </summary>
    public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
    {
    }

    private static string VersionText(TagLib.Mpeg.Version version) => version switch
    {
        TagLib.Mpeg.Version.Version1 => "1",
        TagLib.Mpeg.Version.Version2 => "2",
        TagLib.Mpeg.Version.Version25 => "2.5",
        _ => "?"
    };

    /// <summary>
    /// The least TagLib file that AudioHeader.Find can read from: no tags and no properties of
    /// its own.
    /// </summary>
    private sealed class HeaderReader(TagLib.File.IFileAbstraction abstraction) : TagLib.File(abstraction)
    {
        public override Tag Tag => null;
        public override Properties Properties => null;
        public override void Save() { }
        public override void RemoveTags(TagTypes types) { }
        public override Tag GetTag(TagTypes type, bool create) => null;
    }

    /// <summary>
    /// Hands TagLib the caller's stream for reading and never closes it.
    /// </summary>
    private sealed class CallerStream(string name, Stream stream) : TagLib.File.IFileAbstraction
    {
        public string Name => name;
        public Stream ReadStream => stream;
        public Stream WriteStream => stream;
        public void CloseStream(Stream stream) { }
    }
}
