/*
 * The encoder options as the main window shows them: the choices saved in the encoder settings
 * file are loaded at start, and each format's display text follows them and the dialog's next save.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Classes;
using HeliumConverter64.Helpers;
using HeliumConverter64.ViewModels;

namespace HeliumConverter64.Tests;

public class EncoderOptionsTests
{
    [Fact]
    public void MainViewModel_StartsWithTheSavedEncoderChoicesAndShowsTheNextOne()
    {
        // At start the program's settings, and with them their folder, come first.
        _ = HacGlobal.Instance;
        var file = AppPathsHelper.EncoderSettingsFile;
        var settings = ServiceLocator.Instance.EncoderSettings;
        try
        {
            // Saved by an earlier run's Encoder options dialog.
            new EncoderSettings
            {
                AACQuality = 1, M4AQuality = 2, Mp4Quality = 3, FlacCompression = 8, FlacUseNormalize = true,
                Mp3UseConstantBitrate = false, Mp3VbrQuality = 7, Mp3UseNormalize = true, Mp3TrackNormalization = true,
                OggCompression = 9, WavPackHighQuality = true, WavPackFastMode = true, WmaUseConstantBitrate = false, WmaVbrQuality = 9
            }.SaveSettings(file);

            var vm = new MainViewModel(settings);
            var expected = new Dictionary<ConversionModes, string>
            {
                [ConversionModes.AAC] = "~65-75 kbps",
                [ConversionModes.M4A] = "~120-145 kbps",
                [ConversionModes.MP4] = "~175-205 kbps",
                [ConversionModes.FLAC] = "Quality: 8, normalization",
                [ConversionModes.MP3] = "Quality 7, track normalization",
                [ConversionModes.OGG] = "9 (~320 kbps (320-500 kbps))",
                [ConversionModes.WMA] = "95",
                [ConversionModes.WAVPACK] = "High quality: true, fast mode",
                [ConversionModes.WAV] = ""
            };
            foreach (var item in vm.ConversionItems)
            {
                vm.SelectedConversionComboItem = item;
                Assert.Equal(expected[item.Mode], vm.EncoderDisplayText);
            }

            // The dialog's OK changes the shared settings that the conversion reads; the window
            // then reads the text again.
            vm.SelectedConversionComboItem = vm.ConversionItems.First(x => x.Mode == ConversionModes.MP3);
            var changed = new List<string>();
            vm.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            settings.Mp3UseConstantBitrate = true;
            settings.Mp3ConstantBitrateQuality = 5;
            vm.EncoderSettingsChanged();
            Assert.Contains(nameof(MainViewModel.EncoderDisplayText), changed);
            Assert.Equal("320 kbps, track normalization", vm.EncoderDisplayText);
            Assert.Equal(320, ServiceLocator.Resolve<IEncoderSettings>().Mp3ConstantBitrateActual);
        }
        finally
        {
            new EncoderSettings().SaveSettings(file);
            settings.LoadSettings(file);
            File.Delete(file);
        }
    }

    [Fact]
    public void WmaVbrEntryGivesTheQualityItShows()
    {
        var settings = new EncoderSettings();
        for (var i = 0; i < settings.WmaVbrList.Count; i++)
        {
            settings.WmaVbrQuality = i;
            var shown = settings.WmaVbrList[i].Split(' ')[0];
            Assert.Equal(shown == "(Default)" ? "75" : shown, settings.WmaVbrActual.ToString());
        }
    }
}
