/*
 * Options page for WavPack encoding that copies between its check boxes and the shared encoder
 * settings object from ServiceLocator. Populate loads the settings into the controls, then enables
 * the track and album choices only while normalization is checked, and in sync mode hides the
 * normalization controls. SaveSettings writes the check-box states back, storing album mode only
 * as the inverse of the track flag.
 */
using System.Windows;
using System.Windows.Controls;
using HeliumConverter64.Classes;
using HeliumConverter64.Helpers;

namespace Helium.App.Views.EncoderOptions
{
    public partial class EopWavPack : Page, IEncoderSettingsPage
    {
        private readonly Helium.Abstractions.Interfaces.IEncoderSettings _encoderSettings;

        public EopWavPack()
        {
            InitializeComponent();
            _encoderSettings = HeliumConverter64.Bootstrapper.ServiceLocator.Instance.EncoderSettings;
        }

        public void Populate(bool syncMode)
        {
            HighQuality.IsChecked = _encoderSettings.WavPackHighQuality;
            FastMode.IsChecked = _encoderSettings.WavPackFastMode;
            Normalization.IsChecked = _encoderSettings.WavPackUseNormalize;
            TrackNormalization.IsChecked = _encoderSettings.WavPackTrackNormalization;
            // Only the track flag is stored; album mode is shown as its inverse.
            AlbumNormalization.IsChecked = !_encoderSettings.WavPackTrackNormalization;
            // Runs after the normalization box is set, so the enabled state of the mode choices
            // matches the loaded value.
            UpdateUi();
            // Hidden controls still hold their loaded values, so SaveSettings writes those values
            // back unchanged.
            if (syncMode)
            {
                Normalization.Visibility = Visibility.Collapsed;
                TrackNormalization.Visibility = Visibility.Collapsed;
                AlbumNormalization.Visibility = Visibility.Collapsed;
            }
        }

        public void SaveSettings()
        {
            _encoderSettings.WavPackHighQuality = HighQuality.IsChecked.GetValueOrDefault();
            _encoderSettings.WavPackFastMode = FastMode.IsChecked.GetValueOrDefault();
            _encoderSettings.WavPackUseNormalize = Normalization.IsChecked.GetValueOrDefault();
            // GetValueOrDefault maps an unset (null) check state to false. AlbumNormalization is
            // not read; its state is implied by the track flag.
            _encoderSettings.WavPackTrackNormalization = TrackNormalization.IsChecked.GetValueOrDefault();
        }

        private void UpdateUi()
        {
            TrackNormalization.IsEnabled = Normalization.IsChecked.GetValueOrDefault();
            AlbumNormalization.IsEnabled = Normalization.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Re-evaluates which mode choices are enabled when the normalization box changes.
        /// </summary>
        private void Normalization_OnChecked(object sender, RoutedEventArgs e)
        {
            UpdateUi();
        }
    }
}
