/*
 * Fills a read-only properties panel for one audio file, combining file-system facts (folder,
 * name, timestamps, read-only and hidden attributes) with audio details from the IMAudioFile
 * passed in. SetProps is the single entry point: it stores the filename, writes every label, shows
 * one icon per tag kind present, and shows the channel mode only when af.MpegAudioFile.Exists is
 * true. The stored filename is shared with the Explore button handler, so SetProps has to run
 * before that button is used. SetVolumesVisibility toggles the gain section on its own.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using HeliumConverter64.Helpers;
using ZalreLia;
using System.Globalization;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.App.Features.Properties
{
    /// <summary>
    /// Interaction logic for FilePropertiesOverviewUserControl.xaml
    /// </summary>
    public partial class FilePropertiesOverviewUserControl
    {
        #region props
        /// <summary>
        /// Set by SetProps and read later by BtnExplore_Click to open the file's folder.
        /// </summary>
        private string ActiveFilename { get; set; }

        #endregion

        public FilePropertiesOverviewUserControl()
        {
            InitializeComponent();
        }

        #region public API
        public void SetProps(string filename, IMAudioFile af, int detailId)
        {
            ActiveFilename = filename;

            var props = af.GetAudioProperties;
            // A non-positive sample depth is shown as a dash rather than "0".
            var bits = props.BitsPerSample > 0 ? props.BitsPerSample.ToString() : "-";

            // GetDirectoryName can return null (for a root path, for example), so the coalesce
            // keeps the box empty instead of null.
            TbPath.Text = ActiveFilename != null ? Path.GetDirectoryName(ActiveFilename) ?? string.Empty : string.Empty;

            TbFilename.Text = ActiveFilename != null ? Path.GetFileName(ActiveFilename) : string.Empty;
            LblAvailable.Text = TranslationHelper.GetString("Yes");
            // Timestamps use the current culture's date and time format, so the text varies with
            // the user's locale.
            LblCreated.Text = File.GetCreationTime(ActiveFilename).ToString(CultureInfo.CurrentCulture.DateTimeFormat);
            LblAccessed.Text = File.GetLastAccessTime(ActiveFilename).ToString(CultureInfo.CurrentCulture.DateTimeFormat);
            LblModified.Text = File.GetLastWriteTime(ActiveFilename).ToString(CultureInfo.CurrentCulture.DateTimeFormat);
            var attributes = File.GetAttributes(ActiveFilename);
            CbReadOnly.IsChecked = attributes.HasFlag(FileAttributes.ReadOnly);
            CbHidden.IsChecked = attributes.HasFlag(FileAttributes.Hidden);

            LblSongLength.Text = InternalFormatTime(af.GetAudioProperties.Duration);
            LblBitrate.Text = $"{af.GetAudioProperties.Bitrate} kbps";
            LblFrequency.Text = $"{af.GetAudioProperties.SampleRate} Hz";

            // The channel mode is shown only for MPEG audio; otherwise both the caption and the
            // value are hidden, so text left from a previous file stays invisible.
            if (af.MpegAudioFile.Exists)
            {
                // The raw channel number is cast to the enum; any value without a named member
                // shows as "Unknown".
                var channels = ((IAudioFile.ChannelType)af.GetAudioProperties.Channels) switch
                {
                    IAudioFile.ChannelType.Stereo => "Stereo",
                    IAudioFile.ChannelType.JointStereo => "Joint stereo",
                    IAudioFile.ChannelType.DualChannel => "Dual channel",
                    IAudioFile.ChannelType.Mono => "Mono",
                    _ => "Unknown"
                };

                ChannelsLabel.Visibility = System.Windows.Visibility.Visible;
                LblChannels.Visibility = System.Windows.Visibility.Visible;
                LblChannels.Text = channels;
            }
            else
            {
                ChannelsLabel.Visibility = System.Windows.Visibility.Hidden;
                LblChannels.Visibility = System.Windows.Visibility.Hidden;
            }

            LblBitsPerSample.Text = bits;
            LblFileSize.Text = $"{af.GetAudioProperties.FileSize} bytes";
            LblVBR.Text = TranslationHelper.GetString(af.GetAudioProperties.IsVbr ? "Yes" : "No");
            LblFormat.Text = af.GetAudioProperties.Version;

            // Each tag kind gets its own icon, visible only when the matching flag from GetTags()
            // is true.
            ShowButton(ImgId3V2, af.GetTags().Id3V2);
            ShowButton(ImgId3V1, af.GetTags().Id3V1);
            ShowButton(ImgVorbis, af.GetTags().Vorbis);
            ShowButton(ImgMonkey, af.GetTags().ApeV2);
            ShowButton(ImgLyrics3, af.GetTags().Lyrics3V2);
            ShowButton(ImgWma, af.GetTags().WMA);
            ShowButton(ImgM4A, af.GetTags().M4A);
            ShowButton(ImgWave, af.GetTags().Wave);

            // Every call hides the play counter and last played fields; nothing here makes them
            // visible again.
            PlayCounterTb.Visibility = System.Windows.Visibility.Hidden;
            LastPlayedTb.Visibility = System.Windows.Visibility.Hidden;
            LblPlayCounter.Visibility = System.Windows.Visibility.Hidden;
            LblLastPlayed.Visibility = System.Windows.Visibility.Hidden;

            LblTrackGain.Text = $"{af.TrackGain} dB";
            LblAlbumGain.Text = $"{af.AlbumGain} dB";
        }

        /// <summary>
        /// Uses Hidden, so the gain grid still reserves its space when not shown.
        /// </summary>
        public void SetVolumesVisibility(bool visible)
        {
            VolumesGrid.Visibility = visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the icon's layout slot, so the remaining icons do not
        /// shift.
        /// </summary>
        private static void ShowButton(Button button, bool show)
        {
            button.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        private static string InternalFormatTime(double time)
        {
            // The cast truncates any fraction, so 215.9 becomes 215 before formatting.
            return GeneralAppHelpers.FormatTime((long)time, false);
        }

        #endregion API

        #region UI handlers
        private void BtnExplore_Click(object sender, RoutedEventArgs e)
        {
            // Opens the folder of the file given to the latest SetProps call.
            GeneralAppHelpers.OpenWindowsExplorer(Path.GetDirectoryName(ActiveFilename), true);
        }
        #endregion UI handlers
    }
}
