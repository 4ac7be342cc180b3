/*
 * Options page for WMA encoding. The constructor fills the two bitrate combos from lists in the
 * shared encoder settings. Populate selects constant or variable bitrate from one flag and sets
 * each combo by its stored index. SaveSettings writes back the flag and both indexes.
 */
using System.Windows.Controls;
using HeliumConverter64.Classes;
using HeliumConverter64.Helpers;

namespace Helium.App.Views.EncoderOptions
{
    public partial class EopWma : Page, IEncoderSettingsPage
    {
        private readonly Helium.Abstractions.Interfaces.IEncoderSettings _encoderSettings;

        public EopWma()
        {
            InitializeComponent();
            _encoderSettings = HeliumConverter64.Bootstrapper.ServiceLocator.Instance.EncoderSettings;
            CbrCombo.ItemsSource = _encoderSettings.WmaCbrList;
            VbrCombo.ItemsSource = _encoderSettings.WmaVbrList;
        }
        public void Populate()
        {
            CbrButton.IsChecked = _encoderSettings.WmaUseConstantBitrate;
            VbrButton.IsChecked = !_encoderSettings.WmaUseConstantBitrate;
            // The stored qualities are indexes into the lists assigned in the constructor, which
            // therefore has to run first.
            CbrCombo.SelectedIndex = _encoderSettings.WmaConstantBitrateQuality;
            VbrCombo.SelectedIndex = _encoderSettings.WmaVbrQuality;
        }

        public void SaveSettings()
        {
            // Only the constant-bitrate button is read; variable bitrate is stored as this flag
            // being false.
            _encoderSettings.WmaUseConstantBitrate = CbrButton.IsChecked.GetValueOrDefault();
            _encoderSettings.WmaConstantBitrateQuality = CbrCombo.SelectedIndex;
            // If a combo has no selection, its index of -1 is stored.
            _encoderSettings.WmaVbrQuality = VbrCombo.SelectedIndex;
        }
    }
}
