/*
 * A stand-in for the BASS flags, options and error codes: only the values that the program and the
 * stand-in's own encoders use.
 */
namespace Un4seen.Bass;

/// <summary>Flags for BASS_Init.</summary>
[Flags]
public enum BASSInit
{
    BASS_DEVICE_LATENCY = 0x100
}

/// <summary>Options for BASS_SetConfig.</summary>
public enum BASSConfig
{
    BASS_CONFIG_BUFFER = 0,
    BASS_CONFIG_UPDATETHREADS = 24
}

/// <summary>Flags for stream creation.</summary>
[Flags]
public enum BASSFlag
{
    BASS_STREAM_DECODE = 0x200000
}

/// <summary>Units of a channel's length.</summary>
public enum BASSMode
{
    BASS_POS_BYTE = 0
}

/// <summary>The error code of the calling thread's latest BASS call.</summary>
public enum BASSError
{
    BASS_OK = 0,
    /// <summary>The file could not be opened, or the encoder program could not be started.</summary>
    BASS_ERROR_FILEOPEN = 2,
    /// <summary>The handle is not a valid channel.</summary>
    BASS_ERROR_HANDLE = 5,
    /// <summary>The output file could not be created.</summary>
    BASS_ERROR_CREATE = 33,
    /// <summary>The file's format is not supported.</summary>
    BASS_ERROR_FILEFORM = 41,
    /// <summary>The channel has reached its end.</summary>
    BASS_ERROR_ENDED = 45,
    BASS_ERROR_UNKNOWN = -1
}

/// <summary>A channel's sample format.</summary>
public sealed class BASS_CHANNELINFO
{
    public int freq;
    public int chans;
    /// <summary>Bits per sample of the data that BASS_ChannelGetData returns.</summary>
    public int origres;
}
