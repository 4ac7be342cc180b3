/*
 * Downloads the file at DownloadUrl into the application's temp folder when the window loads,
 * showing progress on its progress bar. The body is streamed in 8192-byte chunks straight to disk,
 * so the whole file is never held in memory. On success the window closes itself and LocalFilename
 * holds the saved path; on any failure LocalFilename is emptied and a message box is shown
 * instead.
 */
using HeliumConverter64.Helpers;
using System;
using System.IO;
using System.Net.Http;
using System.Windows;

namespace Helium.App.Dialogs;

public partial class DownloadFileProgressWindow
{
    public DownloadFileProgressWindow()
    {
        InitializeComponent();
        // The window is owned by the application's main window and takes the shared RadWindowStyle
        // resource and a Mica backdrop.
        Owner = System.Windows.Application.Current.MainWindow;
        Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("RadWindowStyle");
        Telerik.Windows.Controls.Theming.Helpers.WindowEffectsHelper.SetBackdropMaterial(this, Telerik.Windows.Controls.Theming.Helpers.BackdropMaterialType.Mica);
    }

    public string DownloadUrl { get; set; }

    public string LocalFilename { get; set; }

    /// <summary>
    /// Runs once on Loaded; as async void, any exception not caught below would surface on the
    /// dispatcher.
    /// </summary>
    private async void DownloadFileProgressWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        using var httpClient = new HttpClient();
        httpClient.DefaultRequestHeaders.Add("User-Agent", "Neon/1.0");
        // The local name is the last segment of the URL path, so a URL path ending in
        // /files/setup.exe is saved as setup.exe in the temp folder.
        LocalFilename = Path.Combine(HacGlobal.Instance.TempPath, Path.GetFileName(DownloadUrl));
        // A leftover file from an earlier attempt is removed; if deletion fails the error is
        // ignored, and FileMode.Create below truncates it anyway.
        if (File.Exists(LocalFilename))
        {
            try
            {
                File.Delete(LocalFilename);
            }
            catch
            {
            }
        }

        try
        {
            // ResponseHeadersRead returns as soon as headers arrive, so the body can be read
            // incrementally and progress reported while it downloads.
            using (var response = await httpClient.GetAsync(
                       DownloadUrl, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                // Without a Content-Length header, totalBytes is -1, so no percentage can be
                // computed; the download still runs but the bar is not updated.
                var totalBytes = response.Content.Headers.ContentLength ?? -1L;
                var canReportProgress = totalBytes > 0;
                var buffer = new byte[8192];
                long totalRead = 0;
                var isMoreToRead = true;
                await using (var fileStream = new FileStream(
                                 LocalFilename, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    await using (var contentStream = await response.Content.ReadAsStreamAsync())
                    {
                        do
                        {
                            // A read of 0 bytes means the end of the stream and ends the loop.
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
                                    // Example: 499,712 of 1,000,000 bytes read gives 49.97.
                                    var percent = (double)totalRead / totalBytes * 100;
                                    ProgressBar.Value = percent;
                                }
                            }
                        } while (isMoreToRead);
                    }
                }
            }

            // Close is reached only after the whole body has been written and the file stream
            // disposed.
            Close();
        }
        catch
        {
            // An empty LocalFilename marks the failed download, and the window stays open.
            LocalFilename = string.Empty;
            MessageBox.Show("Could not download update, try again later.");
        }
    }
}
