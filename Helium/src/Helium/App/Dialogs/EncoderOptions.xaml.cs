/*
 * Shows the encoder settings page for one output format inside a frame and saves its values.
 * Populate must run first: it loads the stored settings for the given file, sets the header text
 * and moves the frame to the page for the mode. The OK button asks the current page to write its
 * values, then saves the settings store back to that same file. After that the window closes.
 * Cancel closes it without saving.
 */
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Views.EncoderOptions;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Classes;
using HeliumConverter64.Helpers;
using Helium.App.UserControls;
using Telerik.Windows.Controls.Theming.Helpers;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for EncoderOptions.xaml
    /// </summary>
    public partial class EncoderOptions : ImBaseWindow
    {
        /// <summary>
        /// Set by Populate and used by the OK handler as the target for saving; it stays null if
        /// Populate was never called.
        /// </summary>
        string _activeFilename;

        /// <summary>
        /// One page per format, created with the window and reused each time Populate navigates to
        /// it; AAC, M4A and MP4 are separate EopAac instances, each told its own mode.
        /// </summary>
        private readonly EopAac _aac = new EopAac();
        private readonly EopFlac _flac = new EopFlac();
        private readonly EopAac _m4A = new EopAac();
        private readonly EopMp3 _mp3 = new EopMp3();
        private readonly EopAac _mp4 = new EopAac();
        private readonly EopOgg _ogg = new EopOgg();
        private readonly EopWavPack _wavPack = new EopWavPack();
        private readonly EopWma _wma = new EopWma();
        private readonly EopWave _wave = new EopWave();

        public EncoderOptions()
        {
            this.InitializeComponent();
            this.Owner = System.Windows.Application.Current.MainWindow;
            // Hides the frame's back and forward bar, so only Populate decides which page is
            // shown.
            this.Frame.NavigationUIVisibility =System.Windows.Navigation.NavigationUIVisibility.Hidden;
            this.Style = (Style)System.Windows.Application.Current.FindResource("RadWindowStyle");
            WindowEffectsHelper.SetBackdropMaterial(this, BackdropMaterialType.Mica);
            this.TypeTb.Style = (Style)System.Windows.Application.Current.FindResource("Header");
        }

        

        public void Populate(ConversionModes mode, string activeFilename, bool syncMode= false)
        {
            _activeFilename = activeFilename;

            // Settings are loaded from the file before any page's Populate call.
            ServiceLocator.Resolve<IEncoderSettings>().LoadSettings(activeFilename);

            var reversedTitle = TranslationHelper.GetString("ReversedTitleOptions");
            // The translation flag decides the word order of the header: "yes" gives, for example,
            // "options Mp3", and any other value gives "Mp3 options".
            if (reversedTitle == "yes")
            {
                TypeTb.Text = $"{TranslationHelper.GetString("options")} {mode}";
            }
            else
            {
                TypeTb.Text = $"{mode} {TranslationHelper.GetString("options")}";
            }

            // A mode with no case here leaves the frame on whatever page it showed before.
            switch (mode)
            {
                case ConversionModes.Wave:
                    _wave.Populate();
                    Frame.NavigationService.Navigate(_wave);
                    break;

                case ConversionModes.M4AAac:
                    // The three AAC-based pages take the mode. Flac, Mp3, Ogg and WavPack take the
                    // sync flag. Wave and Wma take no argument.
                    _aac.Populate(mode);
                    Frame.NavigationService.Navigate(_aac);
                    break;

                case ConversionModes.Flac:
                    _flac.Populate(syncMode);
                    Frame.NavigationService.Navigate(_flac);
                    break;

                case ConversionModes.M4AM4A:
                    _m4A.Populate(mode);
                    Frame.NavigationService.Navigate(_m4A);
                    break;

                case ConversionModes.Mp3:
                    _mp3.Populate(syncMode);
                    Frame.NavigationService.Navigate(_mp3);
                    break;

                case ConversionModes.M4AMp4:
                    _mp4.Populate(mode);
                    Frame.NavigationService.Navigate(_mp4);
                    break;

                case ConversionModes.Ogg:
                    _ogg.Populate(syncMode);
                    Frame.NavigationService.Navigate(_ogg);
                    break;

                case ConversionModes.WavPack:
                    _wavPack.Populate(syncMode);
                    Frame.NavigationService.Navigate(_wavPack);
                    break;

                case ConversionModes.Wma:
                    _wma.Populate();
                    Frame.NavigationService.Navigate(_wma);
                    break;
            }
        }

        /// <summary>
        /// Saves in two separate steps, so a failure in the first still lets the second run. If the
        /// frame's content is not an IEncoderSettingsPage, the cast throws and is ignored, and the
        /// store is still saved.
        /// </summary>
        public void SaveSettings(string filename)
        {
            try
            {
                ((IEncoderSettingsPage)Frame.NavigationService.Content).SaveSettings();
            }
            catch
            {
                // do nothing
            }
            try
            {
                ServiceLocator.Resolve<IEncoderSettings>().SaveSettings(filename);
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// With no active file, only a message is shown and nothing is saved; the window closes in
        /// both cases.
        /// </summary>
        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_activeFilename))
            {
                System.Windows.MessageBox.Show("Unable to save settings");
            }
            else
            {
                SaveSettings(_activeFilename);
            }
            this.Close();
        }

        /// <summary>
        /// Closes without saving.
        /// </summary>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
