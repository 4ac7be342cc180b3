/*
 * A stand-in for the wrapper's WAV encoder class: writes the WAV file itself, with no program.
 * Stop sets the file's sizes to the samples written.
 */
namespace Un4seen.Bass.Misc;

public class EncoderWAV : BaseEncoder
{
    private FileStream _file;

    public EncoderWAV(int channel) : base(channel)
    {
    }

    public override string EncoderCommandLine => string.Empty;

    public override bool Stop()
    {
        if (_file != null && _file.Length >= 44)
        {
            var writer = new BinaryWriter(_file);
            _file.Position = 4;
            writer.Write((uint)Math.Min(uint.MaxValue, _file.Length - 8));
            _file.Position = 40;
            writer.Write((uint)Math.Min(uint.MaxValue, _file.Length - 44));
            writer.Flush();
        }

        return base.Stop();
    }

    /// <summary>Creates OutputFile; BASS_ERROR_CREATE when that fails.</summary>
    protected override Stream OpenOutput()
    {
        try
        {
            _file = new FileStream(OutputFile, FileMode.Create, FileAccess.Write, FileShare.None);
            return _file;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return Bass.Fail<Stream>(BASSError.BASS_ERROR_CREATE, null);
        }
    }
}
