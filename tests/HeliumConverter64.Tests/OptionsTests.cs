/*
 * The options window's view model built as the window builds it.
 */
using System.Text.Json;
using Helium.Abstractions.Interfaces;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Features.Options;
using HeliumConverter64.Helpers;
using HeliumConverter64.Models;

namespace HeliumConverter64.Tests;

public class OptionsTests
{
    /// <summary>
    /// Each call builds a new view model from the telemetry client in the container that TestSetup
    /// builds at module start, so it reads whatever the language index file holds at that moment.
    /// </summary>
    private static OptionsViewModel NewViewModel() => new(ServiceLocator.Resolve<IImTelemetryClient>());

    [Fact]
    public void OptionsViewModel_ListsTheLanguagesOfTheIndex()
    {
        var indexFile = AppPathsHelper.LanguageIndexFile;
        _ = HacGlobal.Instance;
        // The index text is kept as found so the finally block can write it back, because all
        // tests in the run share this settings folder.
        var original = File.ReadAllText(indexFile);
        try
        {
            var index = new AvailableLanguages
            {
                Languages = [new HeliumLanguage { DisplayName = "English", Filename = "Translation.resx" }, new HeliumLanguage { DisplayName = "Testish", Filename = "Translation.tt.resx" }]
            };
            File.WriteAllText(indexFile, JsonSerializer.Serialize(index));
            // The view model lists the languages from the index written just above, in its order:
            // English, then Testish.
            Assert.Equal(new[] { "English", "Testish" }, NewViewModel().AvailableLanguages.Languages.Select(x => x.DisplayName));
        }
        finally
        {
            File.WriteAllText(indexFile, original);
        }
    }
}
