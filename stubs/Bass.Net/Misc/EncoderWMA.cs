/*
 * A stand-in for the wrapper's Windows Media encoder class. The Windows Media modules are not on
 * Debian, so it runs Debian's "ffmpeg" with its WMA version 2 encoder, which writes an ASF file
 * at a constant bitrate: WMA_Bitrate, or with WMA_UseVBR 3.2 kbps times WMA_VBRQuality (10 to 100
 * gives 32 to 320 kbps). ffmpeg takes no less than 24 kbps. Where ffmpeg is missing, Start fails
 * as BASS reports it (BASS_ERROR_FILEOPEN).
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

    public override string EncoderCommandLine =>
        $"ffmpeg -nostdin -v error -y -i - -c:a wmav2 -b:a {(WMA_UseVBR ? WMA_VBRQuality * 32 / 10 : WMA_Bitrate)}k \"{OutputFile}\"";
}
