/*
 * Downloads the file at DownloadUrl into the app's temp folder and shows the progress in a bar.
 * The work starts when the window loads. The caller sets DownloadUrl before showing the window and
 * reads LocalFilename after it closes. On success the window closes itself. On failure it shows a
 * message, leaves LocalFilename empty and stays open.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Theming.Helpers;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for DownloadFileProgressWindow.xaml
    /// </summary>
    public partial class DownloadFileProgressWindow :  RadWindow

    {
        /// <summary>
        /// Must be set before the window loads; the last path segment of this URL becomes the local
        /// file name.
        /// </summary>
        public string DownloadUrl { get; set; }
        /// <summary>
        /// Output of the download: the full temp path on success, or an empty string after any
        /// failure.
        /// </summary>
        public string LocalFilename { get; set; }

        public DownloadFileProgressWindow()
        {
            this.InitializeComponent();
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.Style = (Style)System.Windows.Application.Current.FindResource("RadWindowStyle");
            WindowEffectsHelper.SetBackdropMaterial(this, BackdropMaterialType.Mica);
        }

        /// <summary>
        /// Runs once on Loaded; because it is async void, every failure must be caught here.
        /// </summary>
        private async void DownloadFileProgressWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("User-Agent", "Neon/1.0");
            LocalFilename = Path.Combine(HeliumConverter64.Helpers.HacGlobal.Instance.TempPath, Path.GetFileName(this.DownloadUrl));
            // Clears any earlier copy first; a failed delete is ignored, and FileMode.Create below
            // truncates the file anyway.
            if (File.Exists(LocalFilename))
            {
                try
                {
                    File.Delete(LocalFilename);
                }
                catch
                {
                    // do nothing
                }
            }

            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is
                // streamed in chunks rather than buffered whole.
                using (var response = await client.GetAsync(DownloadUrl, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();

                    // Without a Content-Length header the total is -1, and the bar then stays
                    // where it is while the file still downloads.
                    var totalBytes = response.Content.Headers.ContentLength ?? -1L;
                    var canReportProgress = totalBytes > 0;

                    var buffer = new byte[8192];
                    var totalRead = 0L;
                    var isMoreToRead = true;

                    await using var fileStream = new FileStream(LocalFilename, FileMode.Create, FileAccess.Write, FileShare.None);
                    await using var contentStream = await response.Content.ReadAsStreamAsync();

                    do
                    {
                        // The loop ends only when a read returns zero bytes, meaning the stream is
                        // finished.
                        var read = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                        if (read == 0)
                        {
                            isMoreToRead = false;
                        }
                        else
                        {
                            await fileStream.WriteAsync(buffer, 0, read);
                            totalRead += read;

                            if (canReportProgress)
                            {
                                // Percentage for a bar whose range is 0 to 100; for example, 4096
                                // of 16384 bytes gives 25.
                                ProgressBar.Value = ((double)totalRead / totalBytes) * 100;
                            }
                        }
                    }
                    while (isMoreToRead);
                }

                // Reached only after the whole body is written and the using blocks have closed
                // both streams.
                this.Close();
            }
            catch
            {
                // An empty LocalFilename is how the caller tells a failed download apart from a
                // good one.
                LocalFilename = string.Empty;
                System.Windows.MessageBox.Show("Could not download update, try again later.");
            }

        }
    }
}
