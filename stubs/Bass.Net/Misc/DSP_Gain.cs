/*
 * A stand-in for the wrapper's gain DSP: scales a decoding channel's samples by Gain before its
 * encoders receive them, clipping at full scale.
 */
namespace Un4seen.Bass.Misc;

public class DSP_Gain
{
    private readonly Channel _channel;

    /// <summary>Attaches to the channel at once; the priority is not used by the stand-in.</summary>
    public DSP_Gain(int channel, int priority)
    {
        _channel = Bass.GetChannel(channel);
    }

    /// <summary>The factor every sample is multiplied by; 1 leaves them as they are.</summary>
    public double Gain
    {
        get => _channel.Gain;
        set => _channel.Gain = value;
    }
}
