/*
 * Modal options dialog for the global application settings: file-conflict handling, source
 * deletion, theme, track-list clearing and UI language. ShowOptions opens it, and only when the
 * user confirms with OK does it copy the controls into HacGlobal.Instance and call
 * HacGlobal.SaveSettings. If the theme or language changed, the user gets a message, a new
 * instance of the executable is started and the current application shuts down. Populate reads
 * HacGlobal into the controls when the window is built, and Save is the reverse mapping.
 */
using Helium.App.UserControls;
using HeliumConverter64.Features.Options;
using HeliumConverter64.Helpers;
using HeliumConverter64.Models;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace HeliumConverter64.Features.Options
{
    public partial class OptionsWindow : ImBaseWindow
    {
        public static void ShowOptions()
        {
            // Captured before the dialog because Save overwrites these values on the same
            // instance, and the comparison afterwards needs the old ones.
            var oldLightTheme = HacGlobal.Instance.UseLightTheme;
            var oldLang = HacGlobal.Instance.ActiveLanguageFile;

            var window = new OptionsWindow();
            window.ShowDialog();

            // Only the OK handler sets true. Cancel sets false, and closing the window any other
            // way leaves it null, so nothing is saved.
            if (window.DialogResult == true)
            {
                window.Save();
                HacGlobal.SaveSettings();

                bool themeChanged = HacGlobal.Instance.UseLightTheme != oldLightTheme;
                bool langChanged = HacGlobal.Instance.ActiveLanguageFile != oldLang;

                if (themeChanged || langChanged)
                {
                    MessageBox.Show(TranslationHelper.GetString("ThemeChangedRestart", StringCasing.Normal));
                    // Environment.ProcessPath is the current executable, so the app relaunches
                    // itself before this instance shuts down.
                    Process.Start(Environment.ProcessPath);
                    Application.Current.Shutdown();
                }
            }
        }

        private readonly OptionsViewModel _viewModel = new OptionsViewModel(HeliumConverter64.Bootstrapper.ServiceLocator.Resolve<Helium.Abstractions.Interfaces.IImTelemetryClient>());

        public OptionsWindow()
        {
            InitializeComponent();

            // Makes the main window the owner of this modal dialog.
            Owner = (ContentControl)Application.Current.MainWindow;

            Populate();

            ComboBoxLanguage.ItemsSource = _viewModel.AvailableLanguages.Languages;
            DataContext = _viewModel;
        }

        private void Populate()
        {
            // The mode is stored as an int. Any value other than Overwrite or Skip, including
            // AppendNumber and unknown numbers, checks the Append radio.
            switch (HacGlobal.Instance.ConvertToConvertConflictMode)
            {
                case (int)ConvertConflictMode.Overwrite:
                    OverwriteRb.IsChecked = true;
                    break;
                case (int)ConvertConflictMode.Skip:
                    SkipRb.IsChecked = true;
                    break;
                default:
                    AppendRb.IsChecked = true;
                    break;
            }

            // Searches by filename for the active language file. With no match, no language is
            // selected, and Save then keeps the existing language.
            for (var i = 0; i < _viewModel.AvailableLanguages.Languages.Count; i++)
            {
                if (_viewModel.AvailableLanguages.Languages[i].Filename == HacGlobal.Instance.ActiveLanguageFile)
                {
                    ComboBoxLanguage.SelectedIndex = i;
                    break;
                }
            }

            DeleteSourceCb.IsChecked = HacGlobal.Instance.DeleteSourceFiles;
            LightThemeCb.IsChecked = HacGlobal.Instance.UseLightTheme;
            ClearTrackListCb.IsChecked = HacGlobal.Instance.ClearTracklistOnAddFiles;
        }

        private void Save()
        {
            // Overwrite takes precedence, then Append. Skip is the fallback, so it is chosen both
            // when Skip is checked and when no radio is checked.
            ConvertConflictMode conflictMode;
            if (OverwriteRb.IsChecked == true)
                conflictMode = ConvertConflictMode.Overwrite;
            else if (AppendRb.IsChecked == true)
                conflictMode = ConvertConflictMode.AppendNumber;
            else
                conflictMode = ConvertConflictMode.Skip;

            HacGlobal.Instance.ConvertToConvertConflictMode = (int)conflictMode;

            HacGlobal.Instance.DeleteSourceFiles = DeleteSourceCb.IsChecked == true;

            HacGlobal.Instance.UseLightTheme = LightThemeCb.IsChecked == true;

            HacGlobal.Instance.ClearTracklistOnAddFiles = ClearTrackListCb.IsChecked == true;

            // SelectedIndex is -1 when nothing is selected; the guard keeps the current language
            // instead of indexing out of range.
            var langIndex = ComboBoxLanguage.SelectedIndex;
            if (langIndex >= 0)
            {
                HacGlobal.Instance.ActiveLanguageFile = _viewModel.AvailableLanguages.Languages[langIndex].Filename;
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window makes ShowDialog return with this value.
            DialogResult = false;
            Close();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            // True here is what lets ShowOptions save the settings.
            DialogResult = true;
            Close();
        }
    }
}
