/*
 * The encoder options as the program keeps them: every setting the dialog saves reads back, the
 * display text follows it, and the main window's view model starts with the saved choice.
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
    public void EncoderSettings_EverySavedSettingReadsBack()
    {
        var saved = new EncoderSettings
        {
            AACQuality = 1, M4AQuality = 2, Mp4Quality = 3,
            FlacCompression = 8, FlacUseNormalize = true,
            Mp3UseConstantBitrate = false, Mp3ConstantBitrateQuality = 5, Mp3VbrQuality = 7, Mp3UseNormalize = true, Mp3TrackNormalization = true, Mp3StereoMode = 3,
            WaveForce16Bit = true,
            OggCompression = 9, OggUseNormalize = true, OggTrackNormalization = true,
            WavPackHighQuality = true, WavPackFastMode = true, WavPackUseNormalize = true, WavPackTrackNormalization = true,
            WmaUseConstantBitrate = false, WmaConstantBitrateQuality = 1, WmaVbrQuality = 9
        };
        var file = Path.Combine(TestSetup.Root, "encoder-readback.json");
        saved.SaveSettings(file);

        var loaded = new EncoderSettings();
        loaded.LoadSettings(file);

        var defaults = new EncoderSettings();
        foreach (var property in typeof(EncoderSettings).GetProperties().Where(x => x.CanWrite))
        {
            Assert.False(Equals(property.GetValue(defaults), property.GetValue(saved)), property.Name + " is not changed by the test");
            Assert.True(Equals(property.GetValue(saved), property.GetValue(loaded)), property.Name + " is not read back");
        }

        Assert.Equal("~65-75 kbps", loaded.EncoderDisplayText(ConversionModes.AAC));
        Assert.Equal("~120-145 kbps", loaded.EncoderDisplayText(ConversionModes.M4A));
        Assert.Equal("~175-205 kbps", loaded.EncoderDisplayText(ConversionModes.MP4));
        Assert.Equal("Quality: 8, normalization", loaded.EncoderDisplayText(ConversionModes.FLAC));
        Assert.Equal("Quality 7, track normalization", loaded.EncoderDisplayText(ConversionModes.MP3));
        Assert.Equal("9 (~320 kbps (320-500 kbps))", loaded.EncoderDisplayText(ConversionModes.OGG));
        Assert.Equal("95", loaded.EncoderDisplayText(ConversionModes.WMA));
        Assert.Equal("High quality: true, fast mode", loaded.EncoderDisplayText(ConversionModes.WAVPACK));
    }

    [Fact]
    public void MainViewModel_StartsWithTheSavedEncoderChoiceAndShowsTheNextOne()
    {
        // At start the program's settings, and with them their folder, come first.
        _ = HacGlobal.Instance;
        var file = AppPathsHelper.EncoderSettingsFile;
        var settings = ServiceLocator.Instance.EncoderSettings;
        try
        {
            // Saved by an earlier run's Encoder options dialog.
            new EncoderSettings { Mp3ConstantBitrateQuality = 5 }.SaveSettings(file);

            var vm = new MainViewModel(settings);
            vm.SelectedConversionComboItem = vm.ConversionItems.First(x => x.Mode == ConversionModes.MP3);
            Assert.Equal("320 kbps, no normalization", vm.EncoderDisplayText);
            Assert.Equal(320, ServiceLocator.Resolve<IEncoderSettings>().Mp3ConstantBitrateActual);

            // The dialog's OK changes the shared settings; the window then reads the text again.
            var changed = new List<string>();
            vm.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            settings.Mp3ConstantBitrateQuality = 0;
            vm.EncoderSettingsChanged();
            Assert.Contains(nameof(MainViewModel.EncoderDisplayText), changed);
            Assert.Equal("96 kbps, no normalization", vm.EncoderDisplayText);
        }
        finally
        {
            new EncoderSettings().SaveSettings(file);
            settings.LoadSettings(file);
            File.Delete(file);
        }
    }
}
