/*
 * The options window's view model built as the window builds it, and the options the window saves
 * read back on the next start.
 */
using System.Reflection;
using System.Text.Json;
using Helium.Abstractions.Interfaces;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Features.Options;
using HeliumConverter64.Helpers;
using HeliumConverter64.Models;

namespace HeliumConverter64.Tests;

public class OptionsTests
{
    private static OptionsViewModel NewViewModel() => new(ServiceLocator.Resolve<IImTelemetryClient>());

    [Fact]
    public void OptionsViewModel_ListsTheLanguagesOfTheIndex()
    {
        var indexFile = AppPathsHelper.LanguageIndexFile;
        _ = HacGlobal.Instance;
        var original = File.ReadAllText(indexFile);
        try
        {
            var index = new AvailableLanguages
            {
                Languages = [new HeliumLanguage { DisplayName = "English", Filename = "Translation.resx" }, new HeliumLanguage { DisplayName = "Testish", Filename = "Translation.tt.resx" }]
            };
            File.WriteAllText(indexFile, JsonSerializer.Serialize(index));
            Assert.Equal(new[] { "English", "Testish" }, NewViewModel().AvailableLanguages.Languages.Select(x => x.DisplayName));
        }
        finally
        {
            File.WriteAllText(indexFile, original);
        }
    }

    [Fact]
    public void Options_ChosenTempFolderAndSettingsAreReadBackOnNextStart()
    {
        var settings = HacGlobal.Instance;
        var (tempPath, conflictMode, lightTheme) = (settings.TempPath, settings.ConvertToConvertConflictMode, settings.UseLightTheme);
        var chosen = Path.Combine(TestSetup.Root, "chosen-temp");
        try
        {
            // What the window's OK does with a new temp folder, conflict mode and theme.
            settings.TempPath = chosen;
            settings.ConvertToConvertConflictMode = (int)ConvertConflictMode.Overwrite;
            settings.UseLightTheme = !lightTheme;
            HacGlobal.SaveSettings();

            var read = Restart();
            Assert.Equal(chosen, read.TempPath);
            Assert.Equal((int)ConvertConflictMode.Overwrite, read.ConvertToConvertConflictMode);
            Assert.Equal(!lightTheme, read.UseLightTheme);
            Assert.Equal(chosen, NewViewModel().TempPath);
        }
        finally
        {
            var current = HacGlobal.Instance;
            (current.TempPath, current.ConvertToConvertConflictMode, current.UseLightTheme) = (tempPath, conflictMode, lightTheme);
            HacGlobal.SaveSettings();
        }

        static HacGlobal Restart()
        {
            typeof(HacGlobal).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
            return HacGlobal.Instance;
        }
    }
}
