/*
 * A stand-in for the wrapper's AAC encoder class: runs the "neroAacEnc" program, which writes an
 * MP4 container. Where that program is missing, Start fails as BASS reports it
 * (BASS_ERROR_FILEOPEN).
 */
using System.Globalization;

namespace Un4seen.Bass.Misc;

public class EncoderNeroAAC : BaseEncoder
{
    public EncoderNeroAAC(int channel) : base(channel)
    {
    }

    /// <summary>Quality from 0.0 (smallest) to 1.0 (best).</summary>
    public double NERO_Quality { get; set; } = 0.4;

    public override string EncoderCommandLine =>
        $"neroAacEnc -ignorelength -q {NERO_Quality.ToString("0.00", CultureInfo.InvariantCulture)} -if - -of \"{OutputFile}\"";
}
