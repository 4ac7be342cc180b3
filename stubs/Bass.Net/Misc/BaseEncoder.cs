/*
 * A stand-in for the wrapper's encoder base class. Start attaches the encoder to a decoding
 * channel: from then on every block that Bass.BASS_ChannelGetData decodes is passed on. A
 * command-line encoder is started with EncoderCommandLine (the program's name, then its
 * arguments) and gets the samples on its standard input as a WAV stream; Stop closes that input
 * and waits for the program to finish. A program that cannot be started fails as BASS reports it
 * (BASS_ERROR_FILEOPEN).
 */
using System.ComponentModel;
using System.Diagnostics;
using Un4seen.Bass.AddOn.Enc;

namespace Un4seen.Bass.Misc;

public abstract class BaseEncoder
{
    private Channel _channel;
    private Process _process;
    private Stream _output;
    private int _sourceBits;
    private int _bits;
    private bool _broken;

    protected BaseEncoder(int channel)
    {
        ChannelHandle = channel;
    }

    public int ChannelHandle { get; }

    public string OutputFile { get; set; }

    /// <summary>When set, samples of another resolution reach the encoder as 16 bits.</summary>
    public bool Force16Bit { get; set; }

    /// <summary>The encoder program and its arguments; the input is standard input.</summary>
    public abstract string EncoderCommandLine { get; }

    /// <summary>
    /// Starts the encoder on the channel. The callback, user value and paused flag are not used by
    /// the stand-in.
    /// </summary>
    public bool Start(ENCODEPROC proc, IntPtr user, bool paused)
    {
        _channel = Bass.GetChannel(ChannelHandle);
        if (_channel == null)
            return Bass.Fail(BASSError.BASS_ERROR_HANDLE, false);

        var info = Bass.BASS_ChannelGetInfo(ChannelHandle);
        _sourceBits = info.origres;
        _bits = Force16Bit ? 16 : _sourceBits;

        _output = OpenOutput();
        if (_output == null)
            return false;

        var dataLength = Bass.BASS_ChannelGetLength(ChannelHandle, BASSMode.BASS_POS_BYTE) / (_sourceBits / 8) * (_bits / 8);
        WriteWaveHeader(info.freq, info.chans, dataLength);
        _channel.Encoders.Add(this);
        return Bass.Succeed(true);
    }

    /// <summary>
    /// Detaches the encoder and finishes the output. False (BASS_ERROR_UNKNOWN) when the encoder
    /// stopped taking samples or ended with an error.
    /// </summary>
    public virtual bool Stop()
    {
        _channel?.Encoders.Remove(this);
        try
        {
            _output.Dispose();
        }
        catch (IOException)
        {
            _broken = true;
        }

        if (_process != null)
        {
            _process.WaitForExit();
            _broken |= _process.ExitCode != 0;
            _process.Dispose();
        }

        return _broken ? Bass.Fail(BASSError.BASS_ERROR_UNKNOWN, false) : Bass.Succeed(true);
    }

    /// <summary>
    /// Opens what the WAV stream is written to: by default the standard input of the program that
    /// EncoderCommandLine names. Returns null, with the error code set, when that fails.
    /// </summary>
    protected virtual Stream OpenOutput()
    {
        var commandLine = EncoderCommandLine.Split(' ', 2);
        var startInfo = new ProcessStartInfo(commandLine[0], commandLine.Length > 1 ? commandLine[1] : string.Empty)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };

        try
        {
            _process = Process.Start(startInfo);
        }
        catch (Win32Exception)
        {
            return Bass.Fail<Stream>(BASSError.BASS_ERROR_FILEOPEN, null);
        }

        // The program's messages are read and dropped so that it never waits on a full pipe.
        _process.OutputDataReceived += (_, _) => { };
        _process.ErrorDataReceived += (_, _) => { };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        return _process.StandardInput.BaseStream;
    }

    /// <summary>Takes a block of decoded samples from the channel.</summary>
    internal void Write(byte[] buffer, int count, bool samples = true)
    {
        if (_broken)
            return;

        try
        {
            if (!samples || _bits == _sourceBits)
            {
                _output.Write(buffer, 0, count);
                return;
            }

            // To 16 bits: 8-bit samples are unsigned; wider ones keep their two top bytes.
            var step = _sourceBits / 8;
            var converted = new byte[count / step * 2];
            for (int i = 0, o = 0; i + step <= count; i += step, o += 2)
            {
                if (step == 1)
                {
                    converted[o + 1] = (byte)(buffer[i] - 128);
                }
                else
                {
                    converted[o] = buffer[i + step - 2];
                    converted[o + 1] = buffer[i + step - 1];
                }
            }

            _output.Write(converted, 0, converted.Length);
        }
        catch (IOException)
        {
            // The encoder program has quit.
            _broken = true;
        }
    }

    private void WriteWaveHeader(int freq, int chans, long dataLength)
    {
        var blockAlign = chans * _bits / 8;
        using var header = new MemoryStream();
        var writer = new BinaryWriter(header);
        writer.Write("RIFF"u8);
        writer.Write((uint)Math.Min(uint.MaxValue, dataLength + 36));
        writer.Write("WAVEfmt "u8);
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)chans);
        writer.Write(freq);
        writer.Write(freq * blockAlign);
        writer.Write((short)blockAlign);
        writer.Write((short)_bits);
        writer.Write("data"u8);
        writer.Write((uint)Math.Min(uint.MaxValue, dataLength));
        Write(header.ToArray(), (int)header.Length, false);
    }
}
