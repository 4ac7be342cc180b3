/*
 * A stand-in for the wrapper's Ogg Vorbis encoder class: runs the "oggenc" program at an average
 * bitrate.
 */
namespace Un4seen.Bass.Misc;

public class EncoderOGG : BaseEncoder
{
    public EncoderOGG(int channel) : base(channel)
    {
    }

    /// <summary>Average bitrate in kbps.</summary>
    public int OGG_Bitrate { get; set; } = 128;

    public override string EncoderCommandLine => $"oggenc --quiet -b {OGG_Bitrate} -o \"{OutputFile}\" -";
}
