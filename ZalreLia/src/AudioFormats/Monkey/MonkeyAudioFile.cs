/*
 * Reads the audio properties of a Monkey's Audio file from its header, which starts with "MAC "
 * right after any leading ID3v2 tag. TagLibSharp's Ape.StreamHeader decodes the descriptor and
 * header (the layout of version 3.98 and later). Once the caller knows the sizes of the ID3v2,
 * APEv2 and ID3v1 tags, RecalculateBitrate replaces the bitrate with one taken from the audio
 * bytes alone.
 */
using System.Globalization;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.AudioFormats.Monkey;

/// <summary>
/// Monkey's Audio file.
/// </summary>
public class MonkeyAudioFile : IAudioFile
{
    /// <summary>
    /// Exact length of the audio in seconds; Duration keeps only the whole seconds.
    /// </summary>
    private double _seconds;

    public string Version { get; private set; } = string.Empty;
    public bool IsVbr { get; private set; }
    public byte Channels { get; private set; }
    public bool Exists { get; set; }
    public int BitsPerSample { get; private set; }
    /// <summary>
    /// Length of the whole file, tags included.
    /// </summary>
    public long FileSize { get; private set; }
    public int Bitrate { get; private set; }
    public long Duration { get; private set; }
    public int SampleRate { get; private set; }
    /// <summary>
    /// The compression level, such as "Normal" or "ExtraHigh".
    /// </summary>
    public string ProfileName { get; private set; } = string.Empty;
    public long Filetime { get; private set; }
    public string Filetype { get; private set; } = string.Empty;
    public string Filename { get; private set; } = string.Empty;
    public bool IsValid { get; private set; }

    /// <summary>
    /// Reads the header at offset, the size of the leading ID3v2 tag. Without "MAC " there, or
    /// with a short header, Exists and IsValid stay false.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, int offset = 0)
    {
        Exists = false;
        IsValid = false;
        stream.Position = offset;
        var data = new byte[TagLib.Ape.StreamHeader.Size];
        var read = stream.Read(data, 0, data.Length);
        try
        {
            var header = new TagLib.Ape.StreamHeader(new TagLib.ByteVector(data, read), stream.Length - offset);
            Version = header.Version.ToString(CultureInfo.InvariantCulture);
            // Lossless coding: the bitrate follows the signal.
            IsVbr = true;
            Channels = (byte)header.AudioChannels;
            BitsPerSample = header.BitsPerSample;
            FileSize = stream.Length;
            Bitrate = header.AudioBitrate;
            _seconds = header.Duration.TotalSeconds;
            Duration = (long)_seconds;
            SampleRate = header.AudioSampleRate;
            ProfileName = header.Compression.ToString();
            Filetime = File.GetLastWriteTime(filename).ToFileTime();
            Filetype = header.Description;
            Filename = filename;
            IsValid = true;
            Exists = true;
        }
        catch (TagLib.CorruptFileException)
        {
        }
    }

    /// <summary>
    /// Bitrate in kbit/s of the file without its tags, over the exact duration: a 1,000,000 byte
    /// file with 10,000 tag bytes and 60.5 s of audio gives 990,000 * 8 / 60.5 / 1000 = 130.9,
    /// stored as 130. A zero duration keeps the bitrate.
    /// </summary>
    public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
    {
        if (_seconds > 0)
        {
            Bitrate = (int)((FileSize - id3V2Size - apeSize - id3V1Size) * 8 / _seconds / 1000);
        }
    }
}
