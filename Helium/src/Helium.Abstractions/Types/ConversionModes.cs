namespace Helium.Abstractions.Types;

/// <summary>
/// The output formats a conversion can produce. The program's parts name the same format in
/// several ways; names that mean one format share one value, which is stored in the settings.
/// </summary>
public enum ConversionModes
{
    MP3 = 0,
    Mp3 = MP3,
    OGG = 1,
    Ogg = OGG,
    FLAC = 2,
    Flac = FLAC,
    AAC = 3,
    ConversionToNeroAac = AAC,
    M4AAac = AAC,
    M4A = 4,
    ConvertToM4A = M4A,
    M4AM4A = M4A,
    MP4 = 5,
    ConvertToMp4 = MP4,
    M4AMp4 = MP4,
    WMA = 6,
    Wma = WMA,
    WAVPACK = 7,
    WavPack = WAVPACK,
    WAV = 8,
    Wav = WAV,
    Wave = WAV,
    Burn = 9
}
