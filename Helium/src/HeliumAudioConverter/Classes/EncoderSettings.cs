/*
 * Keeps the encoder choices for each output format, mostly as zero-based indexes into display
 * lists, and turns them into encoder values, LAME arguments and summary text. The label lists, the
 * bitrate switches and the remap methods must keep the same order, since one stored index is read
 * against several of them. LoadSettings and SaveSettings round-trip the values through a JSON file
 * with System.Text.Json. LoadSettings copies values into the existing object, so the single
 * instance held by the container keeps its identity.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Telerik.Windows.Controls;

namespace HeliumAudioConverter.Classes
{
    public class EncoderSettings : IEncoderSettings
    {
        /// <summary>
        /// The leading space is part of the format; with the default CBR index 3 this yields " -b
        /// 192".
        /// </summary>
        private const string CBR_PRESET = " -b {0}";

        /// <summary>
        /// Variable-bitrate arguments with no leading space, unlike the CBR format; Mp3VbrQuality 2
        /// gives "-h -V2".
        /// </summary>
        private const string VBR_PRESET = "-h -V{0}";

        /// <summary>
        /// Index 0 gives 10, and indexes 1 to 10 give values rising by 50 from 50 to 500. Any other
        /// index, negatives included, falls back to 100, the value for index 2.
        /// </summary>
        public int RemappedAacQuality(int index)
        {
            switch (index)
            {
                case 0:
                    return 10;
                case 1:
                    return 50;
                case 2:
                    return 100;
                case 3:
                    return 150;
                case 4:
                    return 200;
                case 5:
                    return 250;
                case 6:
                    return 300;
                case 7:
                    return 350;
                case 8:
                    return 400;
                case 9:
                    return 450;
                case 10:
                    return 500;
                default:
                    return 100;
            }
        }

        #region Properties
        public int AACQuality { get; set; }

        public int FlacCompression { get; set; }

        public bool FlacUseNormalize { get; set; }

        public int M4AQuality { get; set; }

        public bool Mp3UseConstantBitrate { get; set; }

        public int Mp3ConstantBitrateQuality { get; set; }

        /// <summary>
        /// Turns Mp3ConstantBitrateQuality, an index into mp3CbrList, into kilobits per second in
        /// the same order: index 0 gives 96 and 5 gives 320. Out-of-range indexes give 192, the
        /// index 3 value. JsonIgnore keeps this derived value out of the saved file.
        /// </summary>
        [JsonIgnore]
        public int Mp3ConstantBitrateActual
        {
            get
            {
                switch (this.Mp3ConstantBitrateQuality)
                {
                    case 0:
                        return 96;
                    case 1:
                        return 128;
                    case 2:
                        return 160;
                    case 3:
                        return 192;
                    case 4:
                        return 256;
                    case 5:
                        return 320;
                    default:
                        return 192;
                }
            }
        }

        public int Mp3VbrQuality { get; set; }

        public bool Mp3UseNormalize { get; set; }

        public bool Mp3TrackNormalization { get; set; }

        /// <summary>
        /// Picks the format by Mp3UseConstantBitrate. The CBR branch goes through
        /// Mp3ConstantBitrateActual and so always gets a kbps value; the VBR branch writes the raw
        /// index.
        /// </summary>
        public string LAMEEncoderString
        {
            get
            {
                string result = string.Empty;
                if (this.Mp3UseConstantBitrate)
                {
                    result = string.Format(CBR_PRESET, this.Mp3ConstantBitrateActual);
                }
                else
                {
                    result = string.Format(VBR_PRESET, this.Mp3VbrQuality);
                }
                return result;
            }
        }

        public int Mp4Quality { get; set; }

        public int OggCompression { get; set; }

        public bool OggUseNormalize { get; set; }

        public bool OggTrackNormalization { get; set; }

        /// <summary>
        /// Follows the order of oggCompressionList; unknown indexes give 144, the same as index 4.
        /// </summary>
        public int RemappedOggQuality(int index)
        {
            switch (index)
            {
                case 0:
                    return 72;
                case 1:
                    return 88;
                case 2:
                    return 104;
                case 3:
                    return 120;
                case 4:
                    return 144;
                case 5:
                    return 176;
                case 6:
                    return 204;
                case 7:
                    return 240;
                case 8:
                    return 288;
                case 9:
                    return 410;
                case 10:
                    return 750;
                default:
                    return 144;
            }

        }

        public bool WavPackHighQuality { get; set; }

        public bool WavPackFastMode { get; set; }

        public bool WavPackUseNormalize { get; set; }

        public bool WavPackTrackNormalization { get; set; }

        public bool WmaUseConstantBitrate { get; set; }

        public int WmaConstantBitrateQuality { get; set; }

        public int WmaVbrQuality { get; set; }

        /// <summary>
        /// Same index-to-kbps table as Mp3ConstantBitrateActual, applied to
        /// WmaConstantBitrateQuality and wmaCbrList, and kept out of JSON as a derived value.
        /// </summary>
        [JsonIgnore]
        public int WmaConstantBitrateActual
        {
            get
            {
                switch (this.WmaConstantBitrateQuality)
                {
                    case 0:
                        return 96;
                    case 1:
                        return 128;
                    case 2:
                        return 160;
                    case 3:
                        return 192;
                    case 4:
                        return 256;
                    case 5:
                        return 320;
                    default:
                        return 192;
                }
            }
        }

        [JsonIgnore]
        public int WmaVbrActual
        {
            get
            {
                // Indexes 0 to 10 map to 10 to 100 in wmaVbrList order; index 4, "(Default)", gives
                // the encoder's default 75. Unknown indexes give 60, the value for index 3.
                switch (this.WmaVbrQuality)
                {
                    case 0:
                        return 10;
                    case 1:
                        return 25;
                    case 2:
                        return 50;
                    case 3:
                        return 60;
                    case 4:
                    case 5:
                        return 75;
                    case 6:
                        return 80;
                    case 7:
                        return 85;
                    case 8:
                        return 90;
                    case 9:
                        return 95;
                    case 10:
                        return 100;
                    default:
                        return 60;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Does nothing when the file is missing, so the constructor defaults stay in force. Read
        /// and parse errors reach the caller, unlike in SaveSettings. Deserialize builds a new
        /// EncoderSettings through the public constructor, so a property absent from the JSON
        /// arrives with its constructor default, for example AACQuality 6, before it is copied
        /// here.
        /// </summary>
        public void LoadSettings(string filename)
        {
            bool exists = File.Exists(filename);
            if (exists)
            {
                string jsonData = File.ReadAllText(filename);
                EncoderSettings instance = JsonSerializer.Deserialize<EncoderSettings>(jsonData);
                // Copies each value onto this object instead of replacing it, so references other
                // code holds stay valid; any newly persisted property needs its own line here.
                this.AACQuality = instance.AACQuality;
                this.FlacCompression = instance.FlacCompression;
                this.FlacUseNormalize = instance.FlacUseNormalize;
                this.M4AQuality = instance.M4AQuality;
                this.OggCompression = instance.OggCompression;
                this.OggUseNormalize = instance.OggUseNormalize;
                this.OggTrackNormalization = instance.OggTrackNormalization;
                this.Mp3UseConstantBitrate = instance.Mp3UseConstantBitrate;
                this.Mp3ConstantBitrateQuality = instance.Mp3ConstantBitrateQuality;
                this.Mp3VbrQuality = instance.Mp3VbrQuality;
                this.Mp3UseNormalize = instance.Mp3UseNormalize;
                this.Mp3TrackNormalization = instance.Mp3TrackNormalization;
                this.Mp3StereoMode = instance.Mp3StereoMode;
                this.Mp4Quality = instance.Mp4Quality;
                this.WaveForce16Bit = instance.WaveForce16Bit;
                this.WavPackHighQuality = instance.WavPackHighQuality;
                this.WavPackFastMode = instance.WavPackFastMode;
                this.WavPackUseNormalize = instance.WavPackUseNormalize;
                this.WavPackTrackNormalization = instance.WavPackTrackNormalization;
                this.WmaUseConstantBitrate = instance.WmaUseConstantBitrate;
                this.WmaConstantBitrateQuality = instance.WmaConstantBitrateQuality;
                this.WmaVbrQuality = instance.WmaVbrQuality;
            }
        }

        /// <summary>
        /// Labels for the AAC, M4A and MP4 quality indexes 0 to 10, read by EncoderDisplayText in
        /// the same order as RemappedAacQuality.
        /// </summary>
        private List<string> _AACQualities = new List<string>()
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
        /// Six labels whose order must match Mp3ConstantBitrateActual: index 3 shows "192 kbps" and
        /// encodes at 192.
        /// </summary>
        private List<string> mp3CbrList = new List<string>()
        {
            "96 kbps",
            "128 kbps",
            "160 kbps",
            "192 kbps",
            "256 kbps",
            "320 kbps"
        };

        /// <summary>
        /// Ten labels, so Mp3VbrQuality must be 0 to 9 for EncoderDisplayText; the same index is
        /// also written into the LAME -V argument.
        /// </summary>
        private List<string> mp3VbrList = new List<string>()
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
        /// Eleven labels for OggCompression 0 to 10, in the same order as RemappedOggQuality.
        /// </summary>
        private List<string> oggCompressionList = new List<string>()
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
            "10 (~500 kbps (500-1000 kbps))"
        };

        /// <summary>
        /// Matches WmaConstantBitrateActual index for index.
        /// </summary>
        private List<string> wmaCbrList = new List<string>()
        {
            "96 kbps",
            "128 kbps",
            "160 kbps",
            "192 kbps",
            "256 kbps",
            "320 kbps"
        };

        /// <summary>
        /// Eleven labels read with WmaVbrQuality as the index; WmaVbrActual gives 75 for both the
        /// "(Default)" entry and the "75" entry.
        /// </summary>
        private List<string> wmaVbrList = new List<string>()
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
        /// AAC, M4A and MP4 start at index 6, FLAC at level 5, Ogg at index 5, and MP3 and WMA use
        /// constant bitrate at index 3, which is 192 kbps. Booleans not set here start false and
        /// other indexes at 0, so MP3 VBR would start at quality 0.
        /// </summary>
        public EncoderSettings()
        {
            this.AACQuality = 6;
            this.M4AQuality = 6;
            this.Mp4Quality = 6;
            this.FlacCompression = 5;
            this.Mp3UseConstantBitrate = true;
            this.Mp3ConstantBitrateQuality = 3;
            this.OggCompression = 5;
            this.WmaUseConstantBitrate = true;
            this.WmaConstantBitrateQuality = 3;
        }

        /// <summary>
        /// Writes every public readable property not marked JsonIgnore, which includes the label
        /// lists and LAMEEncoderString; LoadSettings reads back only the settable values. Any
        /// failure, such as a locked file or a missing folder, is swallowed and the settings are
        /// not saved.
        /// </summary>
        public void SaveSettings(string filename)
        {
            try
            {
                string jsonString = JsonSerializer.Serialize(this);
                File.WriteAllText(filename, jsonString);
            }
            catch
            {
                return;
            }
        }

        #endregion

        #region IEncoderSettings Members
        public List<string> AACQualities
        {
            get
            {
                return _AACQualities;
            }
        }

        public List<string> Mp3CbrList
        {
            get
            {
                return mp3CbrList;
            }
        }

        public List<string> Mp3VbrList
        {
            get
            {
                return mp3VbrList;
            }
        }

        public List<string> OggCompressionList
        {
            get
            {
                return oggCompressionList;
            }
        }

        public List<string> WmaCbrList
        {
            get
            {
                return wmaCbrList;
            }
        }

        public List<string> WmaVbrList
        {
            get
            {
                return wmaVbrList;
            }
        }
        #endregion

        public int Mp3StereoMode { get; set; }

        public bool WaveForce16Bit { get; set; }

        /// <summary>
        /// Builds a one-line summary for a format from the stored indexes. Each list lookup throws
        /// ArgumentOutOfRangeException for an index outside its list, for example Mp3VbrQuality 10
        /// against the ten-entry mp3VbrList.
        /// </summary>
        public string EncoderDisplayText(ConversionModes mode)
        {
            switch (mode)
            {
                case ConversionModes.AAC:
                    // AAC, M4A and MP4 share one label list; the default index 6 shows "~235-270
                    // kbps".
                    return this._AACQualities[this.AACQuality];
                case ConversionModes.FLAC:
                    if (this.FlacUseNormalize)
                    {
                        return string.Format("Quality: {0}, normalization", this.FlacCompression);
                    }
                    return string.Format("Quality: {0}, no normalization", this.FlacCompression);
                case ConversionModes.M4A:
                    return this._AACQualities[this.M4AQuality];
                case ConversionModes.MP3:
                    // No normalization unless Mp3UseNormalize is set, then track or album by
                    // Mp3TrackNormalization. With CBR index 3, normalize on and track off, the
                    // result is "192 kbps, album normalization".
                    string normalizing = "no normalization";
                    if (Mp3UseNormalize)
                    {
                        if (Mp3TrackNormalization)
                        {
                            normalizing = "track normalization";
                        }
                        else
                        {
                            normalizing = "album normalization";
                        }
                    }
                    if (this.Mp3UseConstantBitrate)
                    {
                        return this.mp3CbrList[this.Mp3ConstantBitrateQuality] + ", " + normalizing;
                    }
                    return this.mp3VbrList[this.Mp3VbrQuality] + ", " + normalizing;
                case ConversionModes.MP4:
                    return this._AACQualities[this.Mp4Quality];
                case ConversionModes.OGG:
                    return this.oggCompressionList[this.OggCompression];
                case ConversionModes.WMA:
                    if (this.WmaUseConstantBitrate)
                    {
                        return this.wmaCbrList[this.WmaConstantBitrateQuality];
                    }
                    return this.wmaVbrList[this.WmaVbrQuality];
                case ConversionModes.WavPack:
                    // Always starts with the high-quality flag and adds ", fast mode" only when
                    // set, e.g. "High quality: false, fast mode".
                    StringBuilder comp = new StringBuilder();
                    if (this.WavPackHighQuality)
                    {
                        comp.Append("High quality: true");
                    }
                    else
                    {
                        comp.Append("High quality: false");
                    }
                    if (this.WavPackFastMode)
                    {
                        comp.Append(", fast mode");
                    }
                    return comp.ToString();
                // Wav, Burn and any other mode have no summary and return an empty string.
                case ConversionModes.Wav:
                case ConversionModes.Burn:
                default:
                    return string.Empty;
            }
        }

     
    }
}
