/*
 * A stand-in for the wrapper's WavPack encoder class: runs the "wavpack" program.
 */
namespace Un4seen.Bass.Misc;

public class EncoderWavPack : BaseEncoder
{
    public EncoderWavPack(int channel) : base(channel)
    {
    }

    /// <summary>Better compression at the cost of speed (-h).</summary>
    public bool WV_HighQuality { get; set; }

    /// <summary>Faster compression at the cost of size (-f).</summary>
    public bool WV_FastMode { get; set; }

    public override string EncoderCommandLine =>
        $"wavpack -q -y{(WV_HighQuality ? " -h" : "")}{(WV_FastMode ? " -f" : "")} - -o \"{OutputFile}\"";
}
