/*
 * The audio file types the library routes on. Its parts name one format in several ways (the
 * file-name mapping, the loaders, the field weighting); names that mean the same format share one
 * value, so a type set by one part is recognised by the others.
 */
namespace ZalreLia.Abstractions.Types;

public enum AudioFileTypes
{
    Unknown = 0,
    Mpeg,
    Mp3 = Mpeg,
    Musepack,
    MusePack = Musepack,
    Wma,
    WindowsMediaAudio = Wma,
    Wmv = Wma,
    /// <summary>A type without a loader: no audio properties.</summary>
    Ape,
    Ape5,
    Monkeysaudio = Ape5,
    MonkeysAudio = Ape5,
    Flac,
    Ogg,
    Vorbis = Ogg,
    /// <summary>A stand-alone ID3v2 tag file (.id32).</summary>
    Id3V2Cache,
    ID3 = Id3V2Cache,
    VorbisComments = Id3V2Cache,
    /// <summary>A stand-alone Lyrics3 tag file (.l3).</summary>
    MagicInfo,
    Lyrics3 = MagicInfo,
    M4A,
    Mpeg4 = M4A,
    Aac,
    APE = Aac,
    Wave,
    Wav = Wave,
    WavPack,
    Aiff,
    AIFF = Aiff,
    DSDIFF = Aiff,
    Dsf,
    DSF = Dsf,
    DirectStreamDigital = Dsf,
    CDDb
}
