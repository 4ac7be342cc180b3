/*
 * Shows the tag properties of a list of tracks, one file at a time, with Previous and Next buttons
 * to step through them. The caller awaits InitializeToolAsync with the tracks. LoadFileAsync then
 * reads the current file through the audio file factory and passes it to the overview, details and
 * pictures panels. Four nav buttons share one handler that shows exactly one panel. The view
 * model's update callback moves the view off the playlists panel when there are none. Window size
 * and position are restored on load and saved when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls.Theming.Helpers;
using HeliumConverter64.Models;
using HeliumConverter64.Helpers;
using ZalreLia;
using Helium.App.Features.Properties;
using Helium.App.UserControls;
using Helium.App.ViewModels;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for FilePropertiesDialog.xaml
    /// </summary>
    public partial class FilePropertiesDialog : ImBaseWindow
    {
        string _activeFilename;
        List<HeliumTrack> _items;
        /// <summary>
        /// Index into _items of the file on show; it is changed only by the Previous and Next
        /// handlers.
        /// </summary>
        int _iterator;
        /// <summary>
        /// True while LoadFileAsync runs, so clicks arriving during a load are ignored.
        /// </summary>
        bool _isLoading;

        private readonly FilePropertiesVm _vm = new();

        public FilePropertiesDialog()
        {
            this.InitializeComponent();
            this.Style = (Style)System.Windows.Application.Current.FindResource("RadWindowStyle");
            WindowEffectsHelper.SetBackdropMaterial(this, BackdropMaterialType.Mica);
            // Starts hidden, and this class never shows it again.
            this.PlaylistsButton.Visibility = Visibility.Collapsed;
            this.ActiveFileTb.Style = (Style)System.Windows.Application.Current.FindResource("Header");
            // Text is a plain property, so the labels are looked up here rather than bound in XAML.
            this.OverviewButton.Text = TranslationHelper.GetString("Overview");
            this.DetailsButton.Text = TranslationHelper.GetString("Details");
            this.PicturesButton.Text = TranslationHelper.GetString("Pictures");
            this.PlaylistsButton.Text = TranslationHelper.GetString("Playlists");

            this.OverviewButton.OnSelected = NavButtonSelected;
            this.DetailsButton.OnSelected = NavButtonSelected;
            this.PicturesButton.OnSelected = NavButtonSelected;
            this.PlaylistsButton.OnSelected = NavButtonSelected;
            
            this.Owner = System.Windows.Application.Current.MainWindow;
            // If the view model reports no playlists while the playlists panel is selected, the
            // view falls back to the overview; the null args do no harm because the handler reads
            // only the sender.
            _vm.UpdateCallback += () =>
            {
                if (!_vm.HasPlaylists && this.PlaylistsButton.IsSelected)
                {
                    NavButtonSelected(OverviewButton, null);
                }
            };

            this.DataContext = _vm;
            this.PlaylistsControl.DataContext = _vm;
            this.PlaylistsControl.SetProps(_vm);
        }

        /// <summary>
        /// First clears every button's selection, then selects the sender and shows only its panel.
        /// A sender that is not a nav button leaves all buttons unselected and the panels
        /// unchanged.
        /// </summary>
        private void NavButtonSelected(object sender, EventArgs args)
        {
            this.OverviewButton.IsSelected = false;
            this.DetailsButton.IsSelected = false;
            this.PicturesButton.IsSelected = false;
            this.PlaylistsButton.IsSelected = false;

            if (sender is NavLinkButtonUserControl navLinkButton)
            {
                navLinkButton.IsSelected = true;
                this.OverviewControl.Visibility = navLinkButton == this.OverviewButton ? Visibility.Visible : Visibility.Collapsed;
                this.DetailsControl.Visibility = navLinkButton == this.DetailsButton ? Visibility.Visible : Visibility.Collapsed;
                this.APICControl.Visibility = navLinkButton == this.PicturesButton ? Visibility.Visible : Visibility.Collapsed;
                this.PlaylistsControl.Visibility = navLinkButton == this.PlaylistsButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public async Task InitializeToolAsync(List<HeliumTrack> items)
        {
            // A null or empty list closes the window at once.
            if (items == null || items.Count == 0)
            {
                this.Close();
                return;
            }
            _iterator = 0;
            _items = items;
            await LoadFileAsync();
        }

        private async Task LoadFileAsync()
        {
            // An index out of range loads nothing and leaves the buttons as they were.
            if (_items == null || _iterator < 0 || _iterator >= _items.Count)
            {
                return;
            }

            _isLoading = true;
            // Both buttons stay disabled during the load and are enabled again in the finally
            // block.
            BtnPrevious.IsEnabled = false;
            BtnNext.IsEnabled = false;

            if (_items.Count == 1)
            {
                // Hidden, not Collapsed, so the buttons keep their layout space when there is only
                // one file.
                BtnPrevious.Visibility = Visibility.Hidden;
                BtnNext.Visibility = Visibility.Hidden;
            }
            else
            {
                BtnPrevious.Visibility = Visibility.Visible;
                BtnNext.Visibility = Visibility.Visible;
                // For example, with 3 files at index 0, Previous is off and Next is on; at index
                // 2, Next is off.
                BtnPrevious.IsEnabled = _iterator > 0;
                BtnNext.IsEnabled = _iterator < _items.Count - 1;
            }

            var filename = _items[_iterator].Filename;
            this._activeFilename = filename;

            this.ActiveFiletextBlock.Text = filename;
            try
            {
                var trackNr = 0;
                IMAudioFile imAudioFile = GeneralAppHelpers.AudioFileFactory.GetInstance(false);
                // The file is loaded once, and the same instance is passed to all three panels.
                imAudioFile.LoadFile(this._activeFilename, false);
                this.OverviewControl.SetProps(this._activeFilename, imAudioFile, trackNr);
                this.DetailsControl.SetProps(imAudioFile);
                this.APICControl.SetProps(imAudioFile, _activeFilename);
                // The pictures button appears only when the pictures panel found embedded pictures
                // in this file.
                this.PicturesButton.Visibility = this.APICControl.HasPictures ? Visibility.Visible : Visibility.Collapsed;

            }

            catch (Exception)
            {
                System.Windows.MessageBox.Show("Unable to load file: " + this._activeFilename);
            }
            finally
            {
                _isLoading = false;
                // Uses the same bounds rule as before the load, so the buttons reflect the index
                // even if loading failed.
                if (_items.Count >1)
                {
                    BtnPrevious.IsEnabled = _iterator > 0;
                    BtnNext.IsEnabled = _iterator < _items.Count - 1;
                }
            }
        }

        private async void BtnPrevious_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_isLoading)
            {
                return;
            }

            // The lower bound depends on this button being disabled at index 0 and on
            // LoadFileAsync's range check.
            this._iterator--;
            await LoadFileAsync();
        }

        private async void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoading)
            {
                return;
            }

            this._iterator++;
            await LoadFileAsync();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void FilePropertiesDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Window state is stored under the class name, and the same key is used for saving on
            // close.
            GeneralAppHelpers.RestoreWindowState(this, this.GetType().Name);
        }

        private void FilePropertiesDialog_OnPreviewClosed(object sender, Telerik.Windows.Controls.WindowPreviewClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, this.GetType().Name);
            // Releases the pictures of the last file shown once the window closes.
            this.APICControl.ClearPictures();
        }
    }
}
