/*
 * The conversion engine. Each source is decoded through BASS and fed to the encoder of the chosen
 * format, set from the encoder settings. The destination takes the source's name with the format's
 * extension, in the output folder or else the source's own folder; an existing destination is
 * overwritten, skipped or given a free "name (n).ext" as the conflict mode says. Where the format's
 * settings ask for normalization, each track's peak is raised to full scale (track), or every track
 * gets the one gain that does so for the loudest of the batch (album). After a track is encoded its
 * tags are copied onto the new file, without gain tags when normalized, and the source is deleted
 * when asked. A track that fails is reported in its item and the batch goes on.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using HeliumConverter64.Classes;
using HeliumConverter64.Models;
using Un4seen.Bass;
using Un4seen.Bass.Misc;

namespace Helium.Core.Utils.Win.Convert;

public class ConvertFile : IConvertFile
{
    private const int BufferSize = 65536;

    private readonly IEncoderSettings _encoderSettings;

    public ConvertFile(IEncoderSettings encoderSettings)
    {
        _encoderSettings = encoderSettings;
    }

    /// <summary>
    /// Converts the sources one after another on a worker thread. progress gets the 1-based track
    /// number, the track count and the fraction of the whole batch done; progressText gets each
    /// track's file name, and its error when it fails.
    /// </summary>
    public Task<List<ConvertItem>> ConvertAsync(IList<string> sourceFiles, ConversionModes mode, string outputFolder,
        ConvertConflictMode conflictMode, bool deleteSource, Action<int, int, double> progress,
        Action<string> progressText)
    {
        return Task.Run(() =>
        {
            var items = new List<ConvertItem>();
            var total = sourceFiles.Count;
            var gainOf = NormalizationGain(mode, sourceFiles);

            for (var i = 0; i < total; i++)
            {
                var item = new ConvertItem { Source = sourceFiles[i] };
                items.Add(item);

                var current = i;
                progressText(Path.GetFileName(item.Source));
                try
                {
                    ConvertTrack(item, mode, outputFolder, conflictMode, deleteSource, gainOf,
                        fraction => progress(current + 1, total, (current + fraction) / total));
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    item.Error = ex.Message;
                }

                if (item.Error != null)
                    progressText($"{Path.GetFileName(item.Source)}: {item.Error}");
            }

            return items;
        });
    }

    private void ConvertTrack(ConvertItem item, ConversionModes mode, string outputFolder,
        ConvertConflictMode conflictMode, bool deleteSource, Func<string, float> gainOf, Action<double> progress)
    {
        var folder = string.IsNullOrEmpty(outputFolder) ? Path.GetDirectoryName(item.Source) : outputFolder;
        Directory.CreateDirectory(folder);
        var destination = Path.Combine(folder, Path.GetFileNameWithoutExtension(item.Source) + Extension(mode));
        item.Destination = destination;

        if (File.Exists(destination))
        {
            // A WAV source converted to WAV in its own folder is never written over while it is read.
            var isSource = string.Equals(Path.GetFullPath(destination), Path.GetFullPath(item.Source),
                StringComparison.OrdinalIgnoreCase);

            if (conflictMode == ConvertConflictMode.Skip)
            {
                item.Skipped = true;
                return;
            }

            if (conflictMode == ConvertConflictMode.AppendNumber || isSource)
                item.Destination = destination = NumberedName(destination);
        }

        var stream = Bass.BASS_StreamCreateFile(item.Source, 0, 0, BASSFlag.BASS_STREAM_DECODE);
        if (stream == 0)
        {
            item.Error = Bass.BASS_ErrorGetCode().ToString();
            return;
        }

        try
        {
            if (gainOf != null)
                _ = new DSP_Gain(stream, 0) { Gain = gainOf(item.Source) };

            var encoder = CreateEncoder(mode, stream);
            encoder.OutputFile = destination;
            if (!encoder.Start(null, IntPtr.Zero, false))
            {
                item.Error = Bass.BASS_ErrorGetCode().ToString();
                return;
            }

            var length = Bass.BASS_ChannelGetLength(stream, BASSMode.BASS_POS_BYTE);
            var buffer = new byte[BufferSize];
            long done = 0;
            int read;
            while ((read = Bass.BASS_ChannelGetData(stream, buffer, buffer.Length)) > 0)
            {
                done += read;
                progress((double)done / length);
            }

            if (!encoder.Stop())
            {
                item.Error = Bass.BASS_ErrorGetCode().ToString();
                File.Delete(destination);
                return;
            }
        }
        finally
        {
            Bass.BASS_StreamFree(stream);
        }

        TagTranscoder.TranscodeTags(item.Source, destination, gainOf != null);

        if (deleteSource)
            File.Delete(item.Source);

        item.Success = true;
    }

    /// <summary>
    /// The gain for each source when the format's settings ask for normalization, else null. FLAC
    /// has no album choice, so it normalizes each track.
    /// </summary>
    private Func<string, float> NormalizationGain(ConversionModes mode, IList<string> sourceFiles)
    {
        var settings = _encoderSettings;
        var (normalize, track) = mode switch
        {
            ConversionModes.MP3 => (settings.Mp3UseNormalize, settings.Mp3TrackNormalization),
            ConversionModes.OGG => (settings.OggUseNormalize, settings.OggTrackNormalization),
            ConversionModes.WAVPACK => (settings.WavPackUseNormalize, settings.WavPackTrackNormalization),
            ConversionModes.FLAC => (settings.FlacUseNormalize, true),
            _ => (false, false)
        };

        if (!normalize)
            return null;

        if (track)
            return FullScaleGain;

        // The loudest track decides; sources that cannot be decoded (-1) take no part.
        var albumGain = sourceFiles.Select(FullScaleGain).Where(gain => gain > 0).DefaultIfEmpty(1).Min();
        return _ => albumGain;
    }

    /// <summary>The factor that raises the source's highest sample to full scale; 1 when silent.</summary>
    private static float FullScaleGain(string source)
    {
        var peak = 0f;
        return Un4seen.Bass.Utils.GetNormalizationGain(source, 1, -1, -1, ref peak);
    }

    /// <summary>The encoder for the format, set from the encoder settings.</summary>
    private BaseEncoder CreateEncoder(ConversionModes mode, int stream)
    {
        var settings = _encoderSettings;
        return mode switch
        {
            ConversionModes.MP3 => new EncoderLAME(stream)
            {
                // Mp3StereoMode: 0 LAME's default, 1 stereo, 2 joint stereo, 3 mono.
                LAME_CustomOptions = settings.LAMEEncoderString + settings.Mp3StereoMode switch
                {
                    1 => " -m s",
                    2 => " -m j",
                    3 => " -m m",
                    _ => string.Empty
                }
            },
            ConversionModes.FLAC => new EncoderFLAC(stream) { FLAC_CompressionLevel = settings.FlacCompression },
            ConversionModes.OGG => new EncoderOGG(stream) { OGG_Bitrate = settings.RemappedOggQuality(settings.OggCompression) },
            ConversionModes.WAVPACK => new EncoderWavPack(stream)
            {
                WV_HighQuality = settings.WavPackHighQuality,
                WV_FastMode = settings.WavPackFastMode
            },
            ConversionModes.WAV => new EncoderWAV(stream) { Force16Bit = settings.WaveForce16Bit },
            // The remapped AAC quality runs from 10 to 500.
            ConversionModes.AAC => new EncoderNeroAAC(stream) { NERO_Quality = settings.RemappedAacQuality(settings.AACQuality) / 500.0 },
            ConversionModes.M4A => new EncoderNeroAAC(stream) { NERO_Quality = settings.RemappedAacQuality(settings.M4AQuality) / 500.0 },
            ConversionModes.MP4 => new EncoderNeroAAC(stream) { NERO_Quality = settings.RemappedAacQuality(settings.Mp4Quality) / 500.0 },
            ConversionModes.WMA => new EncoderWMA(stream)
            {
                WMA_UseVBR = !settings.WmaUseConstantBitrate,
                WMA_Bitrate = settings.WmaConstantBitrateActual,
                WMA_VBRQuality = settings.WmaVbrActual
            },
            _ => throw new ArgumentOutOfRangeException(nameof(mode))
        };
    }

    private static string Extension(ConversionModes mode)
    {
        return mode switch
        {
            ConversionModes.MP3 => ".mp3",
            ConversionModes.OGG => ".ogg",
            ConversionModes.FLAC => ".flac",
            ConversionModes.AAC => ".aac",
            ConversionModes.M4A => ".m4a",
            ConversionModes.MP4 => ".mp4",
            ConversionModes.WMA => ".wma",
            ConversionModes.WAVPACK => ".wv",
            ConversionModes.WAV => ".wav",
            _ => throw new ArgumentOutOfRangeException(nameof(mode))
        };
    }

    /// <summary>The first free "name (n).ext" beside the given file, counting from 1.</summary>
    private static string NumberedName(string path)
    {
        var folder = Path.GetDirectoryName(path);
        var name = Path.GetFileNameWithoutExtension(path);
        var extension = Path.GetExtension(path);
        string numbered;
        var number = 1;
        do
        {
            numbered = Path.Combine(folder, $"{name} ({number++}){extension}");
        } while (File.Exists(numbered));

        return numbered;
    }
}
