/*
 * Tests of the conversion engine (ConvertFile) and of the encoder settings it reads. The WAV
 * sources are made here and tagged through the tag library; they are converted through the Bass.Net
 * stand-in and Debian's encoders (lame, flac, oggenc, wavpack, ffmpeg), and each result is read back
 * with the tag library.
 */
using System.Diagnostics;
using System.Text.Json;
using Helium.Abstractions.Types;
using Helium.Core.Utils.Win.Convert;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Classes;
using HeliumConverter64.Helpers;
using HeliumConverter64.Models;
using HeliumConverter64.ViewModels;

namespace HeliumConverter64.Tests;

/// <summary>
/// xUnit builds a new instance for each test case, so every case gets its own GUID-named folder and
/// temp path. Dispose then puts the shared HacGlobal temp path back and deletes that folder with
/// every source and output in it.
/// </summary>
public class ConvertTests : IDisposable
{
    private const string Title = "Converted title";
    private const string Artist = "Converted artist";

    private readonly string _folder = Path.Combine(Path.GetTempPath(), "ConvertTests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initializers run before the constructor body, so this saves the shared temp path
    /// before the constructor replaces it. Dispose restores it from here.
    /// </summary>
    private readonly string _tempPath = HacGlobal.Instance.TempPath;

    public ConvertTests()
    {
        // The tag caches go to a temp folder of this test's own, with the separator the options add.
        HacGlobal.Instance.TempPath = Directory.CreateDirectory(Path.Combine(_folder, "temp")).FullName + Path.DirectorySeparatorChar;
    }

    public void Dispose()
    {
        HacGlobal.Instance.TempPath = _tempPath;
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// Each row pairs a conversion mode with the extension its output file must get.
    /// </summary>
    [Theory]
    [InlineData(ConversionModes.MP3, ".mp3")]
    [InlineData(ConversionModes.FLAC, ".flac")]
    [InlineData(ConversionModes.OGG, ".ogg")]
    [InlineData(ConversionModes.WAVPACK, ".wv")]
    [InlineData(ConversionModes.WAV, ".wav")]
    [InlineData(ConversionModes.AAC, ".aac")]
    [InlineData(ConversionModes.M4A, ".m4a")]
    [InlineData(ConversionModes.MP4, ".mp4")]
    [InlineData(ConversionModes.WMA, ".wma")]
    public async Task ConvertsATaggedWave(ConversionModes mode, string extension)
    {
        var source = MakeWave("song.wav", tagged: true);
        var output = Path.Combine(_folder, "out");
        var progress = new List<(int Current, int Total, double Fraction)>();

        // Through the main window's view model, as the Convert button runs it.
        HacGlobal.Instance.ClearTracklistOnAddFiles = true;
        // These global settings are set before the view model is built. The assertions below
        // expect the source kept and the output under its plain name, which deleting off and
        // overwrite on call for.
        HacGlobal.Instance.ConvertToConvertConflictMode = (int)ConvertConflictMode.Overwrite;
        HacGlobal.Instance.DeleteSourceFiles = false;
        var vm = new MainViewModel(ServiceLocator.Instance.EncoderSettings)
        {
            UpdateProgressConvertingAction = (c, t, f) => progress.Add((c, t, f)),
            OutputToSamePath = false,
            OutputFolder = output
        };
        // The list holds just the one dropped file, so ConvertAsync must return a single item.
        await vm.AddFilesFromDrop([source]);
        vm.SelectedConversionComboItem = vm.ConversionItems.First(x => x.Mode == mode);

        var items = await vm.ConvertAsync();

        var item = Assert.Single(items);
        Assert.True(item.Success, item.Error);
        Assert.Equal(Path.Combine(output, "song" + extension), item.Destination);
        // The last progress report for one file must read file 1 of 1, fully done.
        Assert.Equal((1, 1, 1.0), progress[^1]);
        Assert.True(File.Exists(source));
        // Converting a tagged file must leave nothing behind in the temp folder the constructor
        // set.
        Assert.Empty(Directory.GetFiles(HacGlobal.Instance.TempPath));

        var file = Load(item.Destination);
        // MakeWave writes 97,020 frames, which is 2.2 s at 44.1 kHz; the duration read back is
        // expected to be 2.
        Assert.Equal(2, file.GetAudioProperties.Duration);
        Assert.Equal(44100, file.GetAudioProperties.SampleRate);
        Assert.Equal(Title, file.Title);
        Assert.Equal(Artist, file.Artist);
    }

    /// <summary>A FLAC source is decoded through ffmpeg.</summary>
    [Fact]
    public async Task ConvertsAFlacSource()
    {
        var source = Path.Combine(_folder, "two.flac");
        File.Copy(TestSetup.Data("two.flac"), source);

        // With a null output folder the result lands beside the source, as AppliesTheConflictMode
        // also checks; the progress and text callbacks are ignored.
        var item = (await new ConvertFile(new EncoderSettings()).ConvertAsync([source], ConversionModes.MP3, null,
            ConvertConflictMode.Overwrite, false, (_, _, _) => { }, _ => { })).Single();

        Assert.True(item.Success, item.Error);
        var file = Load(item.Destination);
        Assert.Equal(1, file.GetAudioProperties.Duration);
        Assert.Equal("Second Title", file.Title);
        Assert.Equal("Second Artist", file.Artist);
    }

    [Fact]
    public async Task EncoderSettingsReachTheEncoder()
    {
        var source = MakeWave("deep.wav", bits: 24);
        // One settings object serves both conversions below; quality index 1 is expected to give
        // the 128 kbps checked at the end.
        var settings = new EncoderSettings { WaveForce16Bit = true, Mp3ConstantBitrateQuality = 1 };
        var converter = new ConvertFile(settings);
        var output = Path.Combine(_folder, "out");

        var wave = await converter.ConvertAsync([source], ConversionModes.WAV, output, ConvertConflictMode.Overwrite, false, (_, _, _) => { }, _ => { });
        var mp3 = await converter.ConvertAsync([source], ConversionModes.MP3, output, ConvertConflictMode.Overwrite, false, (_, _, _) => { }, _ => { });

        // The 24-bit source comes out 16-bit because WaveForce16Bit is set.
        Assert.Equal(16, Load(wave[0].Destination).GetAudioProperties.BitsPerSample);
        Assert.Equal(128, Load(mp3[0].Destination).GetAudioProperties.Bitrate);
    }

    /// <summary>
    /// Track normalization brings each source's peak to full scale; album normalization gives both
    /// the gain that does so for the louder one.
    /// </summary>
    [Theory]
    [InlineData(true, 1.0, 1.0)]
    [InlineData(false, 1.0, 0.5)]
    public async Task NormalizesToFullScale(bool track, double loudPeak, double quietPeak)
    {
        // A 0x4000 sine peaks near 16384/32767 ≈ 0.5 and a 0x2000 one near 0.25. Track mode raises
        // each to 1.0. Album mode applies the louder file's gain of 2 to both, so the quiet one
        // reaches 0.25 × 2 = 0.5.
        string[] sources = [MakeWave("loud.wav", amplitude: 0x4000), MakeWave("quiet.wav", amplitude: 0x2000)];
        var settings = new EncoderSettings { WavPackUseNormalize = true, WavPackTrackNormalization = track };

        var items = await new ConvertFile(settings).ConvertAsync(sources, ConversionModes.WAVPACK, Path.Combine(_folder, "out"),
            ConvertConflictMode.Overwrite, false, (_, _, _) => { }, _ => { });

        // A precision of 2 compares the values rounded to two decimals, which allows for the
        // sine's sampled peak falling just short of its amplitude.
        Assert.Equal(loudPeak, Peak(items[0].Destination), 2);
        Assert.Equal(quietPeak, Peak(items[1].Destination), 2);
    }

    /// <summary>An existing song.flac beside the source, converted with each conflict mode.</summary>
    [Theory]
    [InlineData(ConvertConflictMode.Overwrite, "song.flac", false)]
    [InlineData(ConvertConflictMode.Skip, null, true)]
    [InlineData(ConvertConflictMode.AppendNumber, "song (1).flac", true)]
    public async Task AppliesTheConflictMode(ConvertConflictMode conflictMode, string? written, bool oldKept)
    {
        var source = MakeWave("song.wav");
        var existing = Path.Combine(_folder, "song.flac");
        // The three bytes of "old" let the check below tell whether this file was left untouched.
        File.WriteAllText(existing, "old");

        var item = (await new ConvertFile(new EncoderSettings()).ConvertAsync([source], ConversionModes.FLAC, null,
            conflictMode, false, (_, _, _) => { }, _ => { })).Single();

        Assert.Equal(written != null, item.Success);
        Assert.Equal(written == null, item.Skipped);
        // A length of 3 means the old file still holds "old". With Overwrite it must have been
        // replaced by real FLAC data.
        Assert.Equal(oldKept, File.ReadAllBytes(existing).Length == 3);
        if (written != null)
        {
            Assert.Equal(Path.Combine(_folder, written), item.Destination);
            Assert.Equal(2, Load(item.Destination).GetAudioProperties.Duration);
        }
        else
        {
            // On skip the folder holds only song.wav and the old song.flac. GetFiles does not
            // count the temp subfolder.
            Assert.Equal(2, Directory.GetFiles(_folder).Length);
        }
    }

    [Fact]
    public async Task ReportsFailedTracksAndGoesOn()
    {
        var broken = Path.Combine(_folder, "broken.wav");
        // This file starts with RIFF but is no wave; the next one is 4096 zero bytes under a .flac
        // name. Both are expected to fail with BASS_ERROR_FILEFORM.
        File.WriteAllText(broken, "RIFF but not a wave file");
        var notAudio = Path.Combine(_folder, "other.flac");
        File.WriteAllBytes(notAudio, new byte[4096]);
        var good = MakeWave("good.wav");
        var texts = new List<string>();
        var progress = new List<(int Current, int Total, double Fraction)>();

        // The true argument asks for sources to be deleted. The checks below expect only the
        // converted good.wav gone and both failed sources kept.
        var items = await new ConvertFile(new EncoderSettings()).ConvertAsync([broken, notAudio, good], ConversionModes.OGG,
            Path.Combine(_folder, "out"), ConvertConflictMode.Overwrite, true, (c, t, f) => progress.Add((c, t, f)), texts.Add);

        Assert.All(items.Take(2), item =>
        {
            Assert.False(item.Success);
            Assert.Equal("BASS_ERROR_FILEFORM", item.Error);
            Assert.False(File.Exists(item.Destination));
            Assert.True(File.Exists(item.Source));
        });
        // Each failure is reported as text in the form "file name: error code".
        Assert.Contains("broken.wav: BASS_ERROR_FILEFORM", texts);
        Assert.True(items[2].Success, items[2].Error);
        Assert.False(File.Exists(good));
        // Progress still ends at 3 of 3 and complete, although two of the three tracks failed.
        Assert.Equal((3, 3, 1.0), progress[^1]);
    }

    [Fact]
    public void EncoderSettingsReadBackEverySavedSetting()
    {
        // Every property gets a value here. Comparing the JSON of both objects at the end checks
        // each serialized property at once, so any setting that SaveSettings or LoadSettings drops
        // shows up as a difference.
        var saved = new EncoderSettings
        {
            AACQuality = 1, M4AQuality = 2, Mp4Quality = 3, FlacCompression = 8, FlacUseNormalize = true,
            Mp3UseConstantBitrate = false, Mp3ConstantBitrateQuality = 5, Mp3VbrQuality = 2, Mp3StereoMode = 3,
            Mp3UseNormalize = true, Mp3TrackNormalization = true, OggCompression = 9, OggUseNormalize = true,
            OggTrackNormalization = true, WavPackHighQuality = true, WavPackFastMode = true, WavPackUseNormalize = true,
            WavPackTrackNormalization = true, WaveForce16Bit = true, WmaUseConstantBitrate = false,
            WmaConstantBitrateQuality = 4, WmaVbrQuality = 7
        };
        var filename = Path.Combine(_folder, "encoder.json");
        saved.SaveSettings(filename);

        var loaded = new EncoderSettings();
        loaded.LoadSettings(filename);

        Assert.Equal(JsonSerializer.Serialize(saved), JsonSerializer.Serialize(loaded));
    }

    /// <summary>
    /// Writes a 2.2-second 44.1 kHz stereo sine as PCM WAV in the test folder, and tags it through
    /// the tag library when asked.
    /// </summary>
    private string MakeWave(string name, int bits = 16, bool tagged = false, int amplitude = 0x3000)
    {
        // 44,100 × 22 / 10 = 97,020 frames, which is 2.2 seconds.
        const int freq = 44100, chans = 2, frames = freq * 22 / 10;
        var path = Path.Combine(_folder, name);
        var bytes = bits / 8;
        using (var writer = new BinaryWriter(File.Create(path)))
        {
            writer.Write("RIFF"u8);
            // The RIFF size counts what follows it: 4 bytes of "WAVE", 24 of fmt chunk and 8 of
            // data header (36), plus the samples. At 16 bits that is 36 + 97,020 × 2 × 2 =
            // 388,116.
            writer.Write(36 + frames * chans * bytes);
            writer.Write("WAVEfmt "u8);
            // The fmt chunk is 16 bytes long, and format tag 1 is plain PCM.
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)chans);
            writer.Write(freq);
            writer.Write(freq * chans * bytes);
            writer.Write((short)(chans * bytes));
            writer.Write((short)bits);
            writer.Write("data"u8);
            writer.Write(frames * chans * bytes);
            for (var i = 0; i < frames * chans; i++)
            {
                // i / chans is integer division, so both channels of a frame get the same 440 Hz
                // sample. Shifting by bits − 16 scales a 24-bit sample up 8 bits, keeping the same
                // fraction of full scale.
                var sample = (int)(amplitude * Math.Sin(2 * Math.PI * 440 * (i / chans) / freq)) << (bits - 16);
                // Only the first bits / 8 bytes of the int are written; on a little-endian machine
                // those are its low bytes.
                writer.Write(BitConverter.GetBytes(sample), 0, bytes);
            }
        }

        if (tagged)
        {
            var file = Load(path);
            file.SetTitle(Title);
            file.SetArtist(Artist);
            // The tags are saved to a side file beside the wave, written into the wave from it,
            // and the side file is deleted. That way the folder keeps only the wave, which
            // AppliesTheConflictMode counts on.
            var cache = path + ".id32";
            file.SaveId3V2CacheAsFile(cache, true);
            file.WriteTagsToFile(path, cache, string.Empty, string.Empty);
            File.Delete(cache);
        }

        return path;
    }

    /// <summary>The highest 16-bit sample of a WavPack file, as a fraction of full scale.</summary>
    private static double Peak(string wavPackFile)
    {
        // wvunpack writes the decoded wave to standard output. The output is read to the end
        // before WaitForExit, so a full pipe cannot stall the process.
        var unpack = Process.Start(new ProcessStartInfo("wvunpack", $"-q \"{wavPackFile}\" -o -") { RedirectStandardOutput = true });
        using var wave = new MemoryStream();
        unpack.StandardOutput.BaseStream.CopyTo(wave);
        unpack.WaitForExit();
        // The first 44 bytes are skipped as the wave header; all the rest is read as 16-bit
        // samples.
        var samples = wave.ToArray().AsSpan(44);
        var peak = 0;
        // i + 1 < Length drops a trailing odd byte. Widening to int before Math.Abs keeps −32768
        // from overflowing.
        for (var i = 0; i + 1 < samples.Length; i += 2)
            peak = Math.Max(peak, Math.Abs((int)BitConverter.ToInt16(samples.Slice(i, 2))));
        // Dividing by 32767 makes a full-scale positive sample 1.0.
        return peak / 32767.0;
    }

    private static ZalreLia.IMAudioFile Load(string path)
    {
        var file = GeneralAppHelpers.AudioFileFactory.GetInstance(false);
        // Asserting the load here makes a file the tag library cannot read fail at this point, not
        // later on a null property.
        Assert.True(file.LoadFile(path));
        return file;
    }
}
