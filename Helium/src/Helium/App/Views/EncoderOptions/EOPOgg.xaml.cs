/*
 * Code-behind for the Ogg options page. Populate loads the compression index and normalization
 * flags from the shared encoder settings, refreshes the enabled state of the normalization
 * choices, and hides them in sync mode. SaveSettings copies the controls back.
 */
using Helium.Abstractions.Interfaces;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Classes;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Views.EncoderOptions;

public partial class EopOgg : IEncoderSettingsPage
{
    private readonly IEncoderSettings _encoderSettings;

    public EopOgg()
    {
        InitializeComponent();
        _encoderSettings = ServiceLocator.Instance.EncoderSettings;
        CompressionCombo.ItemsSource = _encoderSettings.OggCompressionList;
    }

    public void Populate(bool syncMode)
    {
        CompressionCombo.SelectedIndex = _encoderSettings.OggCompression;
        Normalization.IsChecked = _encoderSettings.OggUseNormalize;
        TrackNormalization.IsChecked = _encoderSettings.OggTrackNormalization;
        // Album normalization is the inverse of the stored track flag, so exactly one radio starts
        // checked.
        AlbumNormalization.IsChecked = _encoderSettings.OggTrackNormalization == false;

        // Called after Normalization is loaded so the track and album radios are enabled only when
        // it is checked.
        UpdateUi();

        // The normalization controls are only hidden. SaveSettings still writes their loaded
        // values back.
        if (syncMode)
        {
            Normalization.Visibility = Visibility.Collapsed;
            TrackNormalization.Visibility = Visibility.Collapsed;
            AlbumNormalization.Visibility = Visibility.Collapsed;
        }
    }

    public void SaveSettings()
    {
        _encoderSettings.OggCompression = CompressionCombo.SelectedIndex;
        _encoderSettings.OggUseNormalize = Normalization.IsChecked == true;
        // Only the track radio is saved. Choosing album stores false.
        _encoderSettings.OggTrackNormalization = TrackNormalization.IsChecked == true;
    }

    private void UpdateUi()
    {
        TrackNormalization.IsEnabled = Normalization.IsChecked == true;
        AlbumNormalization.IsEnabled = Normalization.IsChecked == true;
    }

    private void Normalization_OnChecked(object sender, RoutedEventArgs e)
    {
        UpdateUi();
    }
}
