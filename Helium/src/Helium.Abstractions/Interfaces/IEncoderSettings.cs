/*
 * Describes the encoder settings: stored indexes and flags per format, the display lists those
 * indexes point into, and the derived values handed to the encoders. ConvertFile reads the
 * normalization flags to choose track or album gain, and builds each encoder from the derived
 * values.
 */
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces;

/// <summary>
/// The encoder settings of every output format, kept in a settings file.
/// </summary>
public interface IEncoderSettings
{
    void LoadSettings(string filename);
    void SaveSettings(string filename);

    List<string> AACQualities { get; }
    List<string> Mp3CbrList { get; }
    List<string> Mp3VbrList { get; }
    List<string> OggCompressionList { get; }
    List<string> WmaCbrList { get; }
    List<string> WmaVbrList { get; }

    /// <summary>
    /// Indexes into the lists above; in EncoderSettings, AACQuality 6 shows AACQualities[6] and
    /// remaps to 300.
    /// </summary>
    int AACQuality { get; set; }
    int M4AQuality { get; set; }
    int Mp4Quality { get; set; }
    int FlacCompression { get; set; }
    int Mp3ConstantBitrateQuality { get; set; }
    int Mp3VbrQuality { get; set; }
    int Mp3StereoMode { get; set; }
    int OggCompression { get; set; }
    int WmaConstantBitrateQuality { get; set; }
    int WmaVbrQuality { get; set; }

    /// <summary>
    /// Each UseNormalize flag turns gain on; its TrackNormalization flag picks per-track gain over
    /// one album gain.
    /// </summary>
    bool FlacUseNormalize { get; set; }
    bool Mp3UseConstantBitrate { get; set; }
    bool Mp3UseNormalize { get; set; }
    bool Mp3TrackNormalization { get; set; }
    bool OggUseNormalize { get; set; }
    bool OggTrackNormalization { get; set; }
    bool WavPackHighQuality { get; set; }
    bool WavPackFastMode { get; set; }
    bool WavPackUseNormalize { get; set; }
    bool WavPackTrackNormalization { get; set; }
    bool WaveForce16Bit { get; set; }
    bool WmaUseConstantBitrate { get; set; }

    /// <summary>
    /// CBR index 3 gives " -b 192"; ConvertFile appends the stereo-mode switch to it.
    /// </summary>
    string LAMEEncoderString { get; }
    int Mp3ConstantBitrateActual { get; }
    int WmaConstantBitrateActual { get; }
    int WmaVbrActual { get; }
    int RemappedAacQuality(int quality);
    int RemappedOggQuality(int quality);
    string EncoderDisplayText(ConversionModes mode);
}
