/*
 * A stand-in for the wrapper's helper class: only the normalization gain, which it measures by
 * decoding the whole file through the stand-in.
 */
namespace Un4seen.Bass;

public static class Utils
{
    /// <summary>
    /// Returns the factor that brings the file's highest sample to <paramref name="target"/> (1 =
    /// full scale) and puts that peak, as a fraction of full scale, in <paramref name="peak"/>. The
    /// stand-in always measures the whole file, whatever the start and end. -1 when the file cannot
    /// be decoded; a silent file gives 1.
    /// </summary>
    public static float GetNormalizationGain(string filename, float target, float startpos, float endpos, ref float peak)
    {
        var handle = Bass.BASS_StreamCreateFile(filename, 0, 0, BASSFlag.BASS_STREAM_DECODE);
        if (handle == 0)
            return -1;

        var channel = Bass.GetChannel(handle);
        var buffer = new byte[65536];
        var highest = 0.0;
        int count;
        while ((count = Bass.BASS_ChannelGetData(handle, buffer, buffer.Length)) > 0)
        {
            for (var i = 0; i < count; i += channel.Bits / 8)
                highest = Math.Max(highest, Math.Abs(Channel.ReadSample(buffer, i, channel.Bits)));
        }

        Bass.BASS_StreamFree(handle);
        peak = (float)highest;
        return highest > 0 ? (float)(target / highest) : 1;
    }
}
