/*
 * The program's start path as far as it runs without WPF: the container, error reporting,
 * translations, the settings file and the log file.
 */
using System.Reflection;
using System.Text.Json;
using Autofac;
using Exceptionless;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Translation;
using Helium.Core.Utils.Win.Convert;
using Helium.ErrorReporting;
using Helium.ErrorReporting.Autofac;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Helpers;
using HeliumConverter64.Infrastructure.ExceptionReporting;
using HeliumConverter64.Models;
using NLog;
using ZalreLia.Abstractions.Factories;
using ZalreLia.Abstractions.Interfaces;

namespace HeliumConverter64.Tests;

public class StartTests
{
    [Fact]
    public void Bootstrapper_ResolvesEveryRegisteredService()
    {
        // As the program starts: the placeholder key, then the container.
        ExceptionlessClient.Default.Configuration.ApiKey = "YOUR_EXCEPTIONLESS_API_KEY";
        // The container is built again after the placeholder key is set, so the reporting
        // registration it makes follows that key. TestSetup's call at module start ran before the
        // key was set.
        AppBootstrapper.ConfigureApplication();

        // With the placeholder key, error reporting resolves to the null service. This matches the
        // next test, where that key produces no options.
        Assert.IsType<NullExceptionReportingService>(ServiceLocator.Resolve<IExceptionReportingService>());
        Assert.NotNull(ServiceLocator.Resolve<IPlatformProvider>());
        Assert.NotNull(ServiceLocator.Resolve<ISupportedFileExtensions>());
        Assert.NotNull(ServiceLocator.Resolve<IImLog>());
        // HacGlobal.Instance serves as both the application paths and the tag settings, so both
        // resolutions must return that same instance.
        Assert.Same(HacGlobal.Instance, ServiceLocator.Resolve<IApplicationPaths>());
        Assert.Same(HacGlobal.Instance, ServiceLocator.Resolve<IIMTagSettings>());
        Assert.NotNull(ServiceLocator.Resolve<ICustomFieldMapper>());
        Assert.NotNull(ServiceLocator.Resolve<IValviDexLogger>());
        // The factory is checked by creating an audio file object with it, not only by resolving
        // it.
        Assert.NotNull(ServiceLocator.Resolve<IIMAudioFileFactory>().Create());
        // The container hands out the same encoder settings object that ServiceLocator.Instance
        // holds. EncoderOptionsTests changes one and reads the other, so it depends on this.
        Assert.Same(ServiceLocator.Instance.EncoderSettings, ServiceLocator.Resolve<IEncoderSettings>());
        Assert.NotNull(ServiceLocator.Resolve<IImTelemetryClient>());
        Assert.NotNull(ServiceLocator.Resolve<IConvertItem>());
        Assert.NotNull(ServiceLocator.Resolve<IConvertFile>());
        // ConvertFile resolves both through IConvertFile and as its own type.
        Assert.NotNull(ServiceLocator.Resolve<ConvertFile>());
    }

    [Fact]
    public void ExceptionReporting_IsOnOnlyWithARealApiKey()
    {
        // The placeholder key gives null options, so reporting is not set up.
        Assert.Null(ExceptionReportingConfig.BuildExceptionReportingOptions(new() { ApiKey = "YOUR_EXCEPTIONLESS_API_KEY" }));

        // Any other key gives options that carry the key through unchanged.
        var options = ExceptionReportingConfig.BuildExceptionReportingOptions(new() { ApiKey = "k123" });
        Assert.Equal("k123", options.ApiKey);

        var builder = new ContainerBuilder();
        builder.RegisterModule(new ExceptionReportingModule(options));
        // A container of its own, built only from this module, resolves the Exceptionless-backed
        // service. It is separate from the program's container.
        Assert.IsType<ExceptionlessReportingService>(builder.Build().Resolve<IExceptionReportingService>());
    }

    [Fact]
    public void Translation_HasEveryKeyTheProgramAsksFor()
    {
        var file = Path.Combine(AppPathsHelper.LanguagesFolder, "Translation.resx");
        var provider = new HeliumTranslationProvider();
        // The same file is loaded twice, once with true and once with false, before the provider
        // becomes the translation manager's provider.
        provider.PopulateFromFile(file, true);
        provider.PopulateFromFile(file, false);
        TranslationManager.Instance.TranslationProvider = provider;

        string[] keys =
        [
            "ConvertingFile", "Converted", "Tracks", "AddFiles", "AddFolder", "Remove", "Convert", "SameFolder", "ReversedTitleOptions", "options", "Updates", "UnableToPerformUpdateCheck",
            "NoUpdatesAreAvailable", "ThemeChangedRestart", "AudioProperties", "FileType", "Profile", "Version", "Bitrate",
            "BitsPerSample", "SongLength", "FileSize", "FileTime", "VBR", "SampleRate", "Yes", "No", "Filename", "Artist",
            "Title", "Album", "Duration", "Size", "Format", "EncoderOptions", "ProgramOptions", "Ok", "Cancel", "Properties",
            "Previous", "Next", "Overview", "Details", "Pictures", "Playlists", "ViewOriginal"
        ];
        foreach (var key in keys)
        {
            // The check treats "zzz" in a result as the sign of a key that was not found, so every
            // listed key must be present in the file.
            Assert.DoesNotContain("zzz", TranslationHelper.GetString(key));
        }
        Assert.Equal("Converting file", TranslationHelper.GetString("ConvertingFile"));
        // The casing argument returns the stored text in upper case.
        Assert.Equal("FILE SIZE", TranslationHelper.GetString("FileSize", StringCasing.Upper));
    }

    [Fact]
    public void Settings_AreSavedAndReadBackOnNextStart()
    {
        var settings = HacGlobal.Instance;
        // The settings root sits under the temporary folder that TestSetup assigns to
        // XDG_CONFIG_HOME, so saving here leaves real settings alone.
        Assert.StartsWith(TestSetup.Root, AppPathsHelper.AppRootFolder);
        Assert.True(Directory.Exists(AppPathsHelper.AppRootFolder));
        var index = JsonSerializer.Deserialize<AvailableLanguages>(File.ReadAllText(AppPathsHelper.LanguageIndexFile));
        Assert.Contains(index.Languages, x => x.Filename == "Translation.resx");

        settings.ConvertToEncodingMode = 2;
        settings.OutputFolder = "/music/out";
        settings.DeleteSourceFiles = true;
        settings.WindowStates["MainWindow"] = new WindowStateHolder { Left = 10, Top = 20, Width = 800, Height = 600, WindowState = WindowState.Maximized };
        HacGlobal.SaveSettings();

        // Setting the private static _instance field to null makes the next HacGlobal.Instance
        // build a new object, as on a next start. If the field is renamed, GetField returns null
        // and the null-forgiving call throws.
        typeof(HacGlobal).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
        var read = HacGlobal.Instance;

        // Because the new instance is a different object, the values checked below must have come
        // from the saved file, not from the old instance.
        Assert.NotSame(settings, read);
        Assert.Equal(2, read.ConvertToEncodingMode);
        Assert.Equal("/music/out", read.OutputFolder);
        Assert.True(read.DeleteSourceFiles);
        Assert.Equal(800, read.WindowStates["MainWindow"].Width);
        Assert.Equal(WindowState.Maximized, read.WindowStates["MainWindow"].WindowState);
    }

    [Fact]
    public void Log_WritesWarningsAndErrorsToTheLogFile()
    {
        var log = ServiceLocator.Log;
        log.Warning("warning-7f3a");
        log.Error("error-7f3a", new InvalidOperationException("cause-7f3a"));
        // Flush makes NLog write out buffered entries before the files are read.
        LogManager.Flush();

        // All hac-*.txt files in the logs folder are read and joined, so the checks pass whichever
        // matching file holds the lines.
        var text = string.Concat(Directory.GetFiles(Path.Combine(AppPathsHelper.AppRootFolder, "logs"), "hac-*.txt").Select(File.ReadAllText));
        // The level is written as "WARN :" or "ERROR :" directly before the message. A change to
        // the log layout breaks these checks.
        Assert.Contains("WARN :warning-7f3a", text);
        Assert.Contains("ERROR :error-7f3a", text);
        // The exception's own message reaches the file, not only the text passed to Error.
        Assert.Contains("cause-7f3a", text);
    }
}
