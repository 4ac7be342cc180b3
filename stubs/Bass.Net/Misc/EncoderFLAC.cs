/*
 * A stand-in for the wrapper's FLAC encoder class: runs the "flac" program.
 */
namespace Un4seen.Bass.Misc;

public class EncoderFLAC : BaseEncoder
{
    public EncoderFLAC(int channel) : base(channel)
    {
    }

    /// <summary>0 (fastest) to 8 (smallest).</summary>
    public int FLAC_CompressionLevel { get; set; } = 5;

    public override string EncoderCommandLine => $"flac --silent -f -{FLAC_CompressionLevel} -o \"{OutputFile}\" -";
}
