/*
 * A stand-in for the wrapper's Windows Media encoder class. It runs no program: the Windows Media
 * modules are never there, so Start fails as BASS reports that (BASS_ERROR_WMA).
 */
namespace Un4seen.Bass.Misc;

public class EncoderWMA : BaseEncoder
{
    public EncoderWMA(int channel) : base(channel)
    {
    }

    /// <summary>Constant bitrate in kbps, used unless WMA_UseVBR is set.</summary>
    public int WMA_Bitrate { get; set; } = 128;

    public bool WMA_UseVBR { get; set; }

    /// <summary>Variable bitrate quality, 10 to 100.</summary>
    public int WMA_VBRQuality { get; set; } = 75;

    public override string EncoderCommandLine => string.Empty;

    protected override Stream OpenOutput()
    {
        return Bass.Fail<Stream>(BASSError.BASS_ERROR_WMA, null);
    }
}
