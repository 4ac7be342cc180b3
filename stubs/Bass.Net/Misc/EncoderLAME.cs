/*
 * A stand-in for the wrapper's MP3 encoder class: runs the "lame" program with the caller's
 * options.
 */
namespace Un4seen.Bass.Misc;

public class EncoderLAME : BaseEncoder
{
    public EncoderLAME(int channel) : base(channel)
    {
    }

    /// <summary>LAME's own options, such as "-b 192" or "-h -V2 -m j".</summary>
    public string LAME_CustomOptions { get; set; } = string.Empty;

    public override string EncoderCommandLine => $"lame --silent {LAME_CustomOptions} - \"{OutputFile}\"";
}
