/*
 * Code-behind for the MP3 options page. It maps the shared encoder settings onto radio-button
 * pairs (CBR or VBR, track or album normalization), two bitrate combos and four stereo-mode
 * radios. Populate loads the values and then calls UpdateUi, so the normalization choices are
 * enabled only when normalization is on. SaveSettings reads the controls back. Each either/or pair
 * is stored as a single boolean, and the stereo mode as an integer from 0 to 3.
 */
using Helium.Abstractions.Interfaces;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Classes;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Views.EncoderOptions;

public partial class EopMp3 : IEncoderSettingsPage
{
    private readonly IEncoderSettings _encoderSettings;

    public EopMp3()
    {
        InitializeComponent();
        _encoderSettings = ServiceLocator.Instance.EncoderSettings;

        CbrCombo.ItemsSource = _encoderSettings.Mp3CbrList;
        VbrCombo.ItemsSource = _encoderSettings.Mp3VbrList;
    }

    public void Populate(bool syncMode)
    {
        CbrButton.IsChecked = _encoderSettings.Mp3UseConstantBitrate;
        // The two radios are set from one boolean, so exactly one of them starts checked.
        VbrButton.IsChecked = _encoderSettings.Mp3UseConstantBitrate == false;
        CbrCombo.SelectedIndex = _encoderSettings.Mp3ConstantBitrateQuality;
        VbrCombo.SelectedIndex = _encoderSettings.Mp3VbrQuality;
        Normalization.IsChecked = _encoderSettings.Mp3UseNormalize;
        TrackNormalization.IsChecked = _encoderSettings.Mp3TrackNormalization;
        // Album normalization is simply the inverse of the track flag. No separate album setting
        // exists.
        AlbumNormalization.IsChecked = _encoderSettings.Mp3TrackNormalization == false;

        // Runs after Normalization is loaded so the enabled state matches the stored value.
        UpdateUi();

        if (syncMode)
        {
            Normalization.Visibility = Visibility.Collapsed;
            TrackNormalization.Visibility = Visibility.Collapsed;
            AlbumNormalization.Visibility = Visibility.Collapsed;
        }

        // Stereo mode 0 to 3 maps to one radio each. A value outside that range leaves all four
        // unchecked, and SaveSettings would then store 0.
        DefaultMode.IsChecked = _encoderSettings.Mp3StereoMode == 0;
        StereoMode.IsChecked = _encoderSettings.Mp3StereoMode == 1;
        JointStereoMode.IsChecked = _encoderSettings.Mp3StereoMode == 2;
        MonoMode.IsChecked = _encoderSettings.Mp3StereoMode == 3;
    }

    public void SaveSettings()
    {
        _encoderSettings.Mp3UseConstantBitrate = CbrButton.IsChecked == true;
        _encoderSettings.Mp3ConstantBitrateQuality = CbrCombo.SelectedIndex;
        _encoderSettings.Mp3VbrQuality = VbrCombo.SelectedIndex;
        _encoderSettings.Mp3UseNormalize = Normalization.IsChecked == true;
        // Only the track radio is read. An album choice is saved as false.
        _encoderSettings.Mp3TrackNormalization = TrackNormalization.IsChecked == true;

        // Later checks overwrite earlier ones, and 0 remains when no radio is checked. For
        // example, if JointStereoMode is checked, the result is 2.
        int stereoMode = 0;
        if (DefaultMode.IsChecked == true)
            stereoMode = 0;
        if (StereoMode.IsChecked == true)
            stereoMode = 1;
        if (JointStereoMode.IsChecked == true)
            stereoMode = 2;
        if (MonoMode.IsChecked == true)
            stereoMode = 3;

        _encoderSettings.Mp3StereoMode = stereoMode;
    }

    private void UpdateUi()
    {
        // Both normalization choices follow the Normalization checkbox.
        TrackNormalization.IsEnabled = Normalization.IsChecked == true;
        AlbumNormalization.IsEnabled = Normalization.IsChecked == true;
    }

    private void Normalization_OnChecked(object sender, RoutedEventArgs e)
    {
        UpdateUi();
    }
}
