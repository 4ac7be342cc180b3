/*
 * Backs the options screen, exposing the temp folder, the list of languages and two commands. The
 * constructor reads the language index JSON from the per-user folder and copies the temp path from
 * the HacGlobal singleton. Choosing a new temp folder updates both the bound property and
 * HacGlobal. The update command logs a telemetry event, asks UpdateChecker for a newer version
 * and, if the user agrees, downloads it in a modal window, starts the downloaded file and shuts
 * the application down.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using System.Text;
using Telerik.Windows.Controls;
using HeliumConverter64.Helpers;
using System.Diagnostics;

namespace HeliumConverter64.Features.Options;

public class OptionsViewModel : ViewModelBase
{
    private string _tempPath;
    private IImTelemetryClient _telemetryClient;

    public string TempPath
    {
        get
        {
            return _tempPath;
        }
        set
        {
            _tempPath = value;
            OnPropertyChanged(() => TempPath);
        }
    }

    public AvailableLanguages AvailableLanguages { get; set; }

    public RelayCommand ChangeTempFolderCommand { get; }

    public RelayCommand CheckForUpdatesCommand { get; }

    public OptionsViewModel(IImTelemetryClient telemetryClient)
    {
        _telemetryClient = telemetryClient;

        if (File.Exists(AppPathsHelper.LanguageIndexFile))
        {
            var json = File.ReadAllText(AppPathsHelper.LanguageIndexFile);

            AvailableLanguages = System.Text.Json.JsonSerializer.Deserialize<AvailableLanguages>(json);
        }
        else
        {
            // Without the index the languages beside the program are listed.
            AvailableLanguages = new AvailableLanguages();
            AvailableLanguages.DefaultPopulate();
        }

        // The field is set directly, so no change notification is raised during construction.
        // Reading HacGlobal.Instance.TempPath also creates that folder if it is missing.
        _tempPath = HacGlobal.Instance.TempPath;

        ChangeTempFolderCommand = new RelayCommand(o =>
        {
            var folder = GeneralAppHelpers.SelectFolder(HacGlobal.Instance.TempPath);

            // Item1 decides whether anything changes. When it is false, both the property and
            // HacGlobal keep the old path.
            if (folder.Item1)
            {
                // Stores the path in the same trailing-backslash form that EnsureFolders uses, so
                // "D:\Work" becomes "D:\Work\".
                TempPath = AppPathsHelper.IncludeTrailingBackslash(folder.Item2);
                HacGlobal.Instance.TempPath = TempPath;
            }
        });

        CheckForUpdatesCommand = new RelayCommand(async o =>
        {
            _telemetryClient.TrackEvent("Main_CheckForUpdates", new Dictionary<string, string>());

            var update = await UpdateChecker.CheckForUpdates();

            // A null result and a result without an update both lead to the "no updates" message
            // below.
            if (update != null && update.HasUpdate)
            {
                var msg = new StringBuilder();
                msg.AppendFormat("Helium Converter " + update.VersionDisplay + " is now available!");
                msg.AppendLine("");
                msg.AppendLine("");

                if (!string.IsNullOrEmpty(update.LatestNewsText))
                {
                    msg.AppendLine("News in this version:");
                    // The news text uses "|" as a line separator, so "Fix A|Fix B" is shown as two
                    // lines.
                    msg.AppendLine(update.LatestNewsText.Replace("|", Environment.NewLine));
                    msg.AppendLine("");
                }

                msg.AppendLine("Would you like to download and install this version?");
                msg.AppendLine("");
                msg.AppendLine("If you choose to download and install the new version, Helium Converter will be closed");

                var answer = System.Windows.MessageBox.Show(msg.ToString(), TranslationHelper.GetString("Updates"), System.Windows.MessageBoxButton.YesNo);
                if (answer == System.Windows.MessageBoxResult.Yes)
                {
                    // ShowDialog blocks until the download window closes, so LocalFilename is read
                    // only after that window has finished.
                    var downloadWindow = new DownloadFileProgressWindow() { DownloadUrl = update.DownloadUrl };
                    downloadWindow.ShowDialog();

                    try
                    {
                        // An empty LocalFilename means nothing was downloaded; in that case
                        // nothing is started and the application keeps running.
                        if (!string.IsNullOrEmpty(downloadWindow.LocalFilename))
                        {
                            Process.Start(downloadWindow.LocalFilename);

                            // Shutdown runs only if Process.Start did not throw. If it throws, the
                            // catch shows a message and the application stays open.
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                    catch (Exception)
                    {
                        System.Windows.MessageBox.Show(TranslationHelper.GetString("UnableToPerformUpdateCheck"), TranslationHelper.GetString("Updates"));
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show(TranslationHelper.GetString("NoUpdatesAreAvailable"), TranslationHelper.GetString("Updates"));
            }
        });
    }
}
