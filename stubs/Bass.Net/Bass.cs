/*
 * A stand-in for the BASS engine's wrapper class. There is no sound output and no plug-in: it
 * decodes PCM WAV files itself (8, 16, 24 or 32 bits, handing out the samples at the file's own
 * resolution) and has Debian's "ffmpeg" decode any other file to a temporary 16-bit PCM WAV file,
 * removed when the stream is freed. A file that ffmpeg cannot decode, or any other file where
 * ffmpeg is missing, is reported as BASS does an unknown format (BASS_ERROR_FILEFORM).
 * Encoders attached to a decoding channel (Un4seen.Bass.Misc) receive each block of samples that
 * BASS_ChannelGetData returns, after a DSP_Gain's gain. As in BASS, the error code belongs to the
 * calling thread.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Text;

namespace Un4seen.Bass;

public static class Bass
{
    private static readonly Dictionary<int, Channel> Channels = new();
    private static int _lastHandle;

    [ThreadStatic]
    private static BASSError _error;

    public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
    {
        return Succeed(true);
    }

    public static bool BASS_SetConfig(BASSConfig option, int newValue)
    {
        return Succeed(true);
    }

    /// <summary>
    /// The stand-in loads no plug-in: it reports the file as one it cannot open.
    /// </summary>
    public static int BASS_PluginLoad(string file)
    {
        return Fail(BASSError.BASS_ERROR_FILEOPEN, 0);
    }

    public static BASSError BASS_ErrorGetCode()
    {
        return _error;
    }

    /// <summary>
    /// Opens a file for decoding, through ffmpeg unless it is PCM WAV, and returns its handle, or 0
    /// when the file cannot be opened (BASS_ERROR_FILEOPEN) or decoded (BASS_ERROR_FILEFORM). The
    /// stand-in always decodes the whole file, whatever the offset, length and flags.
    /// </summary>
    public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
    {
        FileStream stream;
        try
        {
            stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return Fail(BASSError.BASS_ERROR_FILEOPEN, 0);
        }

        var channel = ReadWaveHeader(stream);
        if (channel == null)
        {
            stream.Dispose();
            stream = DecodeWithFfmpeg(file);
            channel = stream == null ? null : ReadWaveHeader(stream);
        }

        if (channel == null)
        {
            stream?.Dispose();
            return Fail(BASSError.BASS_ERROR_FILEFORM, 0);
        }

        lock (Channels)
        {
            Channels[++_lastHandle] = channel;
            return Succeed(_lastHandle);
        }
    }

    public static BASS_CHANNELINFO BASS_ChannelGetInfo(int handle)
    {
        var channel = GetChannel(handle);
        if (channel == null)
            return Fail<BASS_CHANNELINFO>(BASSError.BASS_ERROR_HANDLE, null);

        return Succeed(new BASS_CHANNELINFO { freq = channel.Freq, chans = channel.Chans, origres = channel.Bits });
    }

    /// <summary>The length of the channel's sample data in bytes, or -1 for an unknown handle.</summary>
    public static long BASS_ChannelGetLength(int handle, BASSMode mode)
    {
        var channel = GetChannel(handle);
        return channel == null ? Fail(BASSError.BASS_ERROR_HANDLE, -1L) : Succeed(channel.DataLength);
    }

    /// <summary>
    /// Decodes up to <paramref name="length"/> bytes (whole sample frames) into the buffer, passes
    /// them to the channel's encoders and returns how many there are; -1 at the end
    /// (BASS_ERROR_ENDED) or for an unknown handle.
    /// </summary>
    public static int BASS_ChannelGetData(int handle, byte[] buffer, int length)
    {
        var channel = GetChannel(handle);
        if (channel == null)
            return Fail(BASSError.BASS_ERROR_HANDLE, -1);

        var count = (int)Math.Min(length, channel.DataLength - channel.Position);
        count -= count % channel.BlockAlign;
        if (count > 0)
        {
            channel.File.Position = channel.DataStart + channel.Position;
            count = channel.File.ReadAtLeast(buffer.AsSpan(0, count), count, false);
            count -= count % channel.BlockAlign;
        }

        if (count <= 0)
            return Fail(BASSError.BASS_ERROR_ENDED, -1);

        channel.Position += count;
        if (channel.Gain != 1)
            channel.ApplyGain(buffer, count);

        foreach (var encoder in channel.Encoders.ToArray())
            encoder.Write(buffer, count);

        return Succeed(count);
    }

    public static bool BASS_StreamFree(int handle)
    {
        Channel channel;
        lock (Channels)
        {
            if (!Channels.Remove(handle, out channel))
                return Fail(BASSError.BASS_ERROR_HANDLE, false);
        }

        channel.File.Dispose();
        return Succeed(true);
    }

    internal static Channel GetChannel(int handle)
    {
        lock (Channels)
        {
            return Channels.GetValueOrDefault(handle);
        }
    }

    internal static T Fail<T>(BASSError error, T result)
    {
        _error = error;
        return result;
    }

    internal static T Succeed<T>(T result)
    {
        _error = BASSError.BASS_OK;
        return result;
    }

    /// <summary>
    /// Has ffmpeg decode the file to a temporary PCM WAV file and opens that, to be deleted when it
    /// is closed; null when ffmpeg is missing or cannot decode the file.
    /// </summary>
    private static FileStream DecodeWithFfmpeg(string file)
    {
        var wave = Path.GetTempFileName();
        var startInfo = new ProcessStartInfo("ffmpeg", ["-nostdin", "-v", "quiet", "-y", "-i", file, "-f", "wav", wave])
        {
            UseShellExecute = false,
            CreateNoWindow = true
        };

        try
        {
            using var process = Process.Start(startInfo);
            process.WaitForExit();
            if (process.ExitCode == 0)
                return new FileStream(wave, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
        }
        catch (Win32Exception)
        {
            // No ffmpeg.
        }

        File.Delete(wave);
        return null;
    }

    /// <summary>
    /// Walks the RIFF chunks up to "data". Returns null unless the file is WAVE with PCM samples
    /// (plain or WAVE_FORMAT_EXTENSIBLE) of 8, 16, 24 or 32 bits.
    /// </summary>
    private static Channel ReadWaveHeader(FileStream stream)
    {
        var reader = new BinaryReader(stream, Encoding.ASCII, true);
        string ReadId() => Encoding.ASCII.GetString(reader.ReadBytes(4));

        if (stream.Length < 12 || ReadId() != "RIFF")
            return null;
        reader.ReadUInt32();
        if (ReadId() != "WAVE")
            return null;

        int format = 0, chans = 0, freq = 0, bits = 0;
        while (stream.Length - stream.Position >= 8)
        {
            var id = ReadId();
            long size = reader.ReadUInt32();
            var next = stream.Position + size + (size & 1);

            if (id == "fmt " && size >= 16)
            {
                format = reader.ReadUInt16();
                chans = reader.ReadUInt16();
                freq = reader.ReadInt32();
                reader.ReadInt32();
                reader.ReadUInt16();
                bits = reader.ReadUInt16();
                // WAVE_FORMAT_EXTENSIBLE: the format tag leads the sub-format GUID.
                if (format == 0xFFFE && size >= 26)
                {
                    reader.ReadBytes(8);
                    format = reader.ReadUInt16();
                }
            }
            else if (id == "data")
            {
                if (format != 1 || chans == 0 || freq <= 0 || bits is not (8 or 16 or 24 or 32))
                    return null;

                var blockAlign = chans * bits / 8;
                var length = Math.Min(size, stream.Length - stream.Position);
                return new Channel
                {
                    File = stream, Freq = freq, Chans = chans, Bits = bits, BlockAlign = blockAlign,
                    DataStart = stream.Position, DataLength = length - length % blockAlign
                };
            }

            stream.Position = next;
        }

        return null;
    }
}

/// <summary>
/// A decoding channel: the open WAV file (or the temporary one that ffmpeg decoded), its format,
/// the gain set by a DSP_Gain and the encoders fed from it.
/// </summary>
internal sealed class Channel
{
    public FileStream File;
    public int Freq;
    public int Chans;
    public int Bits;
    public int BlockAlign;
    public long DataStart;
    public long DataLength;
    public long Position;
    public double Gain = 1;
    public readonly List<Misc.BaseEncoder> Encoders = new();

    /// <summary>
    /// The sample at the offset as a fraction of full scale (-1 to 1); 8-bit samples are unsigned,
    /// wider ones signed little-endian.
    /// </summary>
    public static double ReadSample(byte[] buffer, int offset, int bits)
    {
        if (bits == 8)
            return (buffer[offset] - 128) / 128.0;

        var value = 0;
        for (var b = 0; b < bits / 8; b++)
            value |= buffer[offset + b] << (b * 8 + 32 - bits);
        return value / 2147483648.0;
    }

    public void ApplyGain(byte[] buffer, int count)
    {
        for (var i = 0; i < count; i += Bits / 8)
        {
            var scaled = Math.Clamp(ReadSample(buffer, i, Bits) * Gain, -1.0, 1.0) * 2147483648.0;
            var value = (int)Math.Clamp(scaled, int.MinValue, int.MaxValue);
            if (Bits == 8)
            {
                buffer[i] = (byte)((value >> 24) + 128);
                continue;
            }

            for (var b = 0; b < Bits / 8; b++)
                buffer[i + b] = (byte)(value >> (b * 8 + 32 - Bits));
        }
    }
}
