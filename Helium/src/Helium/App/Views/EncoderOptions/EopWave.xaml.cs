/*
 * Options page for WAV output with a single option: it loads the force-16-bit flag from the shared
 * encoder settings into its check box and writes it back on save, treating an unset check state as
 * false.
 */
using System.Windows.Controls;
using HeliumConverter64.Classes;
using HeliumConverter64.Helpers;

namespace Helium.App.Views.EncoderOptions
{
    public partial class EopWave : Page, IEncoderSettingsPage
    {
        private readonly Helium.Abstractions.Interfaces.IEncoderSettings _encoderSettings;

        public EopWave()
        {
            InitializeComponent();
            _encoderSettings = HeliumConverter64.Bootstrapper.ServiceLocator.Instance.EncoderSettings;
        }

        public void Populate()
        {
            CbForce16bit.IsChecked = _encoderSettings.WaveForce16Bit;
        }

        public void SaveSettings()
        {
            _encoderSettings.WaveForce16Bit = CbForce16bit.IsChecked.GetValueOrDefault();
        }
    }
}
