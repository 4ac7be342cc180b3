/*
 * A stand-in for the wrapper's AAC encoder class. Nero's encoder is not in Debian, so it runs
 * Debian's "ffmpeg" with its own AAC encoder; the container follows the output file's extension
 * (.aac ADTS, .m4a and .mp4 MP4). That encoder's quality mode is experimental, so NERO_Quality
 * becomes an average bitrate: 320 kbps times the quality (the 0.4 default gives 128 kbps, the
 * program's 0.02 to 1.0 give 6 to 320 kbps). Where ffmpeg is missing, Start fails as BASS reports
 * it (BASS_ERROR_FILEOPEN).
 */
namespace Un4seen.Bass.Misc;

public class EncoderNeroAAC : BaseEncoder
{
    public EncoderNeroAAC(int channel) : base(channel)
    {
    }

    /// <summary>Quality from 0.0 (smallest) to 1.0 (best).</summary>
    public double NERO_Quality { get; set; } = 0.4;

    public override string EncoderCommandLine =>
        $"ffmpeg -nostdin -v error -y -i - -c:a aac -b:a {(int)(NERO_Quality * 320)}k \"{OutputFile}\"";
}
