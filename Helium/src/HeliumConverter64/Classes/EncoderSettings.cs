/*
 * Keeps per-format encoder choices as indexes into display lists, turns those indexes into encoder
 * values and display text, and saves and loads them as JSON. The constructor sets the working
 * defaults. LoadSettings copies every saved setting from a saved file onto an existing instance.
 * SaveSettings writes every public readable property except those marked
 * JsonIgnore. EncoderDisplayText and the Actual and Remapped members all read the same indexes, so
 * each index must stay within its matching list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using HeliumConverter64.Bootstrapper;

namespace HeliumConverter64.Classes;

public class EncoderSettings : IEncoderSettings
{   
    /// <summary>
    /// Starts at -1, but the constructor always replaces it with 5 before any caller can read it.
    /// </summary>
    private int _oggCompression = -1;
    /// <summary>
    /// The constructor always replaces this -1 with 3.
    /// </summary>
    private int _wmaConstantBitrateQuality = -1;
    /// <summary>
    /// Left at 0, which selects the first WmaVbrList entry and maps to 10 in WmaVbrActual.
    /// </summary>
    private int _wmaVbrQuality;

    private int _mp3StereoMode;
    /// <summary>
    /// The constructor always replaces this -1 with 6.
    /// </summary>
    private int _mp4Quality = -1;

    private bool _mp3UseConstantBitrate = true;

    private bool _mp3UseNormalize = false;
    private bool _mp3TrackNormalization = false;

    private bool _waveForce16Bit = false;

    private bool _wavPackHighQuality = false;

    private bool _wavPackFastMode = false;

    private bool _wavPackUseNormalize = false;
    private bool _wavPackTrackNormalization = false;

    private bool _wmaUseConstantBitrate = true;

    private bool _oggUseNormalize = false;
    private bool _oggTrackNormalization = false;

    private bool _flacUseNormalize = false;

    // AAC quality display list.
    public List<string> AACQualities { get; } = new()
    {
        "~25-35 kbps",
        "~65-75 kbps",
        "~120-145 kbps",
        "~175-205 kbps",
        "~200-230 kbps",
        "~220-250 kbps",
        "~235-270 kbps",
        "~250-285 kbps",
        "~260-300 kbps",
        "~275-310 kbps",
        "~285-320 kbps"
    };

    /// <summary>
    /// Converts an AACQualities index into a number on a 10-500 scale. Index 6, the default
    /// AACQuality, gives 300, and any index outside 0-10 falls back to 100 instead of throwing.
    /// </summary>
    public int RemappedAacQuality(int index)
    {
        return index switch
        {
            0 => 10,
            1 => 50,
            2 => 100,
            3 => 150,
            4 => 200,
            5 => 250,
            6 => 300,
            7 => 350,
            8 => 400,
            9 => 450,
            10 => 500,
            _ => 100,
        };
    }

    /// <summary>
    /// Index into AACQualities; 6 selects "~235-270 kbps".
    /// </summary>
    public int AACQuality { get; set; } = 6;

    public int FlacCompression { get; set; } = 5;

    public bool FlacUseNormalize
    {
        get => _flacUseNormalize;

        set => _flacUseNormalize = value;
    }

    /// <summary>
    /// Also indexes AACQualities, so it shares that list's 0-10 range.
    /// </summary>
    public int M4AQuality { get; set; } = 6;

    // Constant bitrate list.
    public List<string> Mp3CbrList { get; } = new()
    {
        "96 kbps",
        "128 kbps",
        "160 kbps",
        "192 kbps",
        "256 kbps",
        "320 kbps",
    };

    public bool Mp3UseConstantBitrate
    {
        get => _mp3UseConstantBitrate;

        set => _mp3UseConstantBitrate = value;
    }

    public int Mp3ConstantBitrateQuality { get; set; } = 3;

    /// <summary>
    /// Excluded from JSON because it is derived from Mp3ConstantBitrateQuality. The cases follow
    /// Mp3CbrList order, and an unknown index yields 192, the same as the default index 3.
    /// </summary>
    [JsonIgnore]
    public int Mp3ConstantBitrateActual => Mp3ConstantBitrateQuality switch
    {
        0 => 96,
        1 => 128,
        2 => 160,
        3 => 192,
        4 => 256,
        5 => 320,
        _ => 192,
    };

    // VBR quality list.
    public List<string> Mp3VbrList { get; } = new()
    {
        "Quality 0 (Highest)",
        "Quality 1",
        "Quality 2",
        "Quality 3",
        "Quality 4 (Default)",
        "Quality 5",
        "Quality 6",
        "Quality 7",
        "Quality 8",
        "Quality 9 (Poor quality)"
    };

    /// <summary>
    /// Index into Mp3VbrList, left at 0, which selects "Quality 0 (Highest)" and makes
    /// LAMEEncoderString "-h -V0" in VBR mode.
    /// </summary>
    public int Mp3VbrQuality { get; set; }

    public bool Mp3UseNormalize
    {
        get => _mp3UseNormalize;

        set => _mp3UseNormalize = value;
    }

    public bool Mp3TrackNormalization
    {
        get => _mp3TrackNormalization;

        set => _mp3TrackNormalization = value;
    }

    /// <summary>
    /// With constant bitrate on and index 3 the result is " -b 192"; in VBR mode, index 2 gives "-h
    /// -V2". It has no JsonIgnore, so SaveSettings writes it too.
    /// </summary>
    public string LAMEEncoderString
    {
        get
        {
            return Mp3UseConstantBitrate ? string.Format(CBR_PRESET, Mp3ConstantBitrateActual) : string.Format(VBR_PRESET, Mp3VbrQuality);
        }
    }

    public int Mp3StereoMode
    {
        get => _mp3StereoMode;
        set => _mp3StereoMode = value;
    }

    public bool WaveForce16Bit
    {
        get => _waveForce16Bit;
        set => _waveForce16Bit = value;
    }

    public int Mp4Quality
    {
        get => _mp4Quality;

        set => _mp4Quality = value;
    }

    public int OggCompression
    {
        get => _oggCompression;

        set => _oggCompression = value;
    }

    public bool OggUseNormalize
    {
        get => _oggUseNormalize;

        set => _oggUseNormalize = value;
    }

    public bool OggTrackNormalization
    {
        get => _oggTrackNormalization;

        set => _oggTrackNormalization = value;
    }

    public List<string> OggCompressionList { get; } = new()
    {
       "0 (~64 kbps (64-80 kbps))",
       "1 (~80 kbps (80-96 kbps))",
       "2 (~96 kbps (96-112 kbps))",
       "3 (~112 kbps (112-128 kbps))",
       "4 (~128 kbps (128-160 kbps))",
       "5 (~160 kbps (160-192 kbps))",
       "6 (~192 kbps (192-224 kbps))",
       "7 (~224 kbps (224-256 kbps))",
       "8 (~256 kbps (256-320 kbps))",
       "9 (~320 kbps (320-500 kbps))",
       "10 (~500 kbps (500-1000 kbps))",
    };

    /// <summary>
    /// Each result lies inside the kbps range of the same-index OggCompressionList entry; for
    /// example, 5 gives 176, within 160-192. Indexes outside 0-10 fall back to 144, the value for
    /// 4.
    /// </summary>
    public int RemappedOggQuality(int index)
    {
        return index switch
        {
            0 => 72,
            1 => 88,
            2 => 104,
            3 => 120,
            4 => 144,
            5 => 176,
            6 => 204,
            7 => 240,
            8 => 288,
            9 => 410,
            10 => 750,
            _ => 144,
        };
    }


    public bool WavPackHighQuality
    {
        get => _wavPackHighQuality;

        set => _wavPackHighQuality = value;
    }

    public bool WavPackFastMode
    {
        get => _wavPackFastMode;

        set => _wavPackFastMode = value;
    }

    public bool WavPackUseNormalize
    {
        get => _wavPackUseNormalize;

        set => _wavPackUseNormalize = value;
    }

    public bool WavPackTrackNormalization
    {
        get => _wavPackTrackNormalization;

        set => _wavPackTrackNormalization = value;
    }

    public bool WmaUseConstantBitrate
    {
        get => _wmaUseConstantBitrate;

        set => _wmaUseConstantBitrate = value;
    }

    public int WmaConstantBitrateQuality
    {
        get => _wmaConstantBitrateQuality;
        set => _wmaConstantBitrateQuality = value;
    }

    public int WmaVbrQuality
    {
        get => _wmaVbrQuality;
        set => _wmaVbrQuality = value;
    }

    // Constant bitrate list.
    public List<string> WmaCbrList { get; } = new()
    {
        "96 kbps",
        "128 kbps",
        "160 kbps",
        "192 kbps",
        "256 kbps",
        "320 kbps",
    };

    /// <summary>
    /// Derived from WmaConstantBitrateQuality in WmaCbrList order and excluded from JSON; an
    /// unknown index gives 192.
    /// </summary>
    [JsonIgnore]
    public int WmaConstantBitrateActual => WmaConstantBitrateQuality switch
    {
        0 => 96,
        1 => 128,
        2 => 160,
        3 => 192,
        4 => 256,
        5 => 320,
        _ => 192,
    };

    // VBR quality list.
    public List<string> WmaVbrList { get; } = new()
    {
        "10 (Low quality)",
        "25",
        "50",
        "60",
        "(Default)",
        "75",
        "80",
        "85",
        "90",
        "95",
        "100 (Lossless)"
    };

    /// <summary>
    /// Derived from WmaVbrQuality in WmaVbrList order and excluded from JSON; it covers indexes 0-10
    /// ("(Default)", index 4, gives the encoder's default 75) and gives 60 for anything else.
    /// </summary>
    [JsonIgnore]
    public int WmaVbrActual => WmaVbrQuality switch
    {
        0 => 10,
        1 => 25,
        2 => 50,
        3 => 60,
        4 => 75,
        5 => 75,
        6 => 80,
        7 => 85,
        8 => 90,
        9 => 95,
        10 => 100,
        _ => 60,
    };

    /// <summary>
    /// The CBR format inserts the kbps from Mp3ConstantBitrateActual, while the VBR format inserts
    /// the raw Mp3VbrQuality index.
    /// </summary>
    private const string CBR_PRESET = " -b {0}";
    private const string VBR_PRESET = "-h -V{0}";

    /// <summary>
    /// System.Text.Json also runs this constructor when LoadSettings deserializes, so keys missing
    /// from the file keep these defaults.
    /// </summary>
    public EncoderSettings()
    {
        //  Defaults.
        AACQuality = 6;
        M4AQuality = 6;
        Mp4Quality = 6;
        FlacCompression = 5;
        Mp3UseConstantBitrate = true;
        Mp3ConstantBitrateQuality = 3;
        OggCompression = 5;
        WmaUseConstantBitrate = true;
        WmaConstantBitrateQuality = 3;
    }

    public void LoadSettings(string filename)
    {
        // Do we have a user settings file?
        if (File.Exists(filename))
        {
            // Load the settings.
            var jsonString = File.ReadAllText(filename);

            // Read errors and malformed JSON are not caught here, unlike in SaveSettings, so they
            // reach the caller.
            var es = JsonSerializer.Deserialize<EncoderSettings>(jsonString);

            AACQuality = es.AACQuality;
            FlacCompression = es.FlacCompression;
            FlacUseNormalize = es.FlacUseNormalize;
            M4AQuality = es.M4AQuality;
            OggCompression = es.OggCompression;
            OggUseNormalize = es.OggUseNormalize;
            OggTrackNormalization = es.OggTrackNormalization;
            Mp3UseConstantBitrate = es.Mp3UseConstantBitrate;
            Mp3ConstantBitrateQuality = es.Mp3ConstantBitrateQuality;
            Mp3VbrQuality = es.Mp3VbrQuality;
            Mp3UseNormalize = es.Mp3UseNormalize;
            Mp3TrackNormalization = es.Mp3TrackNormalization;
            Mp3StereoMode = es.Mp3StereoMode;
            Mp4Quality = es.Mp4Quality;
            WaveForce16Bit = es.WaveForce16Bit;
            WavPackHighQuality = es.WavPackHighQuality;
            WavPackFastMode = es.WavPackFastMode;
            WavPackUseNormalize = es.WavPackUseNormalize;
            WavPackTrackNormalization = es.WavPackTrackNormalization;
            WmaUseConstantBitrate = es.WmaUseConstantBitrate;
            WmaConstantBitrateQuality = es.WmaConstantBitrateQuality;
            WmaVbrQuality = es.WmaVbrQuality;
        }
    }

    public void SaveSettings(string filename)
    {
        try
        {
            // Writes the display lists and LAMEEncoderString along with the settings.
            var jsonString = JsonSerializer.Serialize(this);

            File.WriteAllText(filename, jsonString);
        }
        catch (Exception ex)
        {
            // Any failure, such as an unwritable path, is logged as a warning and not rethrown.
            ServiceLocator.Log.Warning($"Error in SaveSettings: {ex.Message}");
        }
    }

    /// <summary>
    /// Indexes the lists directly with the stored values, so an index outside a list's range throws
    /// ArgumentOutOfRangeException. WAV and unknown modes return an empty string.
    /// </summary>
    public string EncoderDisplayText(ConversionModes mode)
    {
        switch (mode)
        {
            case ConversionModes.AAC:
                return AACQualities[AACQuality];

            case ConversionModes.FLAC:
                if(FlacUseNormalize)
                {
                    return $"Quality: {FlacCompression}, normalization";
                }
                else
                {
                    return $"Quality: {FlacCompression}, no normalization";
                }

            case ConversionModes.M4A:
                return AACQualities[M4AQuality];

            case ConversionModes.MP3:
                string norm = "no normalization"; 

                // With normalization on, Mp3TrackNormalization chooses track over album; for
                // example, CBR index 3 with normalize on and track off yields "192 kbps, album
                // normalization".
                if(Mp3UseNormalize)
                {
                    norm = Mp3TrackNormalization ? "track normalization" : "album normalization";
                }

                if (Mp3UseConstantBitrate)
                {
                    return Mp3CbrList[Mp3ConstantBitrateQuality] + ", " + norm;
                }

                return Mp3VbrList[Mp3VbrQuality] + ", " + norm;

            case ConversionModes.MP4:
                return AACQualities[Mp4Quality];

            case ConversionModes.OGG:
                return OggCompressionList[OggCompression];

            case ConversionModes.WMA:
                if(WmaUseConstantBitrate)
                {
                    // The ?? only replaces a null list entry; it does not guard the index.
                    return WmaCbrList[WmaConstantBitrateQuality] ?? "";
                }

                return WmaVbrList[WmaVbrQuality] ?? "";

            case ConversionModes.WAVPACK:
                // With both flags set this yields "High quality: true, fast mode"; with fast mode
                // off nothing is added.
                StringBuilder sb = new ();

                if (WavPackHighQuality)
                {
                    sb.Append("High quality: true");
                }
                else
                {
                    sb.Append("High quality: false");
                }

                if (WavPackFastMode)
                {
                    sb.Append(", fast mode");
                }

                return sb.ToString();

            case ConversionModes.WAV:
                return string.Empty;

            default: return string.Empty;
        }
    }
}
