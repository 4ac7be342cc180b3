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
    private IImTelemetryClient _tmc;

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

    public OptionsViewModel(IImTelemetryClient tmc)
    {
        _tmc = tmc;

        if (File.Exists(AppPathsHelper.LanguageIndexFile))
        {
            var srlz = File.ReadAllText(AppPathsHelper.LanguageIndexFile);

            AvailableLanguages = System.Text.Json.JsonSerializer.Deserialize<AvailableLanguages>(srlz);
        }
        else
        {
            // Without the index the languages beside the program are listed.
            AvailableLanguages = new AvailableLanguages();
            AvailableLanguages.DefaultPopulate();
        }

        _tempPath = HacGlobal.Instance.TempPath;

        ChangeTempFolderCommand = new RelayCommand(o =>
        {
            var retVal = GeneralAppHelpers.SelectFolder(HacGlobal.Instance.TempPath);

            if (retVal.Item1)
            {
                TempPath = AppPathsHelper.IncludeTrailingBackslash(retVal.Item2);
                HacGlobal.Instance.TempPath = TempPath;
            }
        });

        CheckForUpdatesCommand = new RelayCommand(async o =>
        {
            _tmc.TrackEvent("Main_CheckForUpdates", new Dictionary<string, string>());

            var vRes = await UpdateChecker.CheckForUpdates();

            if (vRes != null && vRes.HasUpdate)
            {
                var msg = new StringBuilder();
                msg.AppendFormat("Helium Converter " + vRes.VersionDisplay + " is now available!");
                msg.AppendLine("");
                msg.AppendLine("");

                if (!string.IsNullOrEmpty(vRes.LatestNewsText))
                {
                    msg.AppendLine("News in this version:");
                    msg.AppendLine(vRes.LatestNewsText.Replace("|", Environment.NewLine));
                    msg.AppendLine("");
                }

                msg.AppendLine("Would you like to download and install this version?");
                msg.AppendLine("");
                msg.AppendLine("If you choose to download and install the new version, Helium Converter will be closed");

                var mBox = System.Windows.MessageBox.Show(msg.ToString(), TranslationHelper.GetString("Updates"), System.Windows.MessageBoxButton.YesNo);
                if (mBox == System.Windows.MessageBoxResult.Yes)
                {
                    var dlb = new DownloadFileProgressWindow() { DownloadUrl = vRes.DownloadUrl };
                    dlb.ShowDialog();

                    try
                    {
                        if (!string.IsNullOrEmpty(dlb.LocalFilename))
                        {
                            Process.Start(dlb.LocalFilename);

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
