/*
 * Sets up the WPF application: the constructor configures Exceptionless error reporting, runs the
 * bootstrapper and loads translations before any window exists, then OnStartup opens the main
 * window. LoadLanguage layers the active language file over the default Translation.resx and hands
 * the result to TranslationManager.
 */
namespace HeliumConverter64;

using Exceptionless;
using Helium.App.Infrastructure.Translation;
using HeliumConverter64.Bootstrapper;
using System.IO;
using System.Windows;
using HeliumConverter64.Helpers;

/// <summary>
///     Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="App"/> class.
    /// </summary>
    public App()
    {
        ExceptionlessClient.Default.Configuration.ReadAllConfig();
        ExceptionlessClient.Default.Configuration.ApiKey = "YOUR_EXCEPTIONLESS_API_KEY";
        ExceptionlessClient.Default.Register(true);

        // Bootstrapper configuration runs ahead of the logging and language loading that follow.
        AppBootstrapper.ConfigureApplication();
        ServiceLocator.Log.Info("LoadLanguage");
        LoadLanguage();
        ServiceLocator.Log.Info("Languages Loades");
    }

    #endregion Constructors

    #region Methods
    /// <summary>
    ///     The load language.
    /// </summary>
    private static void LoadLanguage()
    {
        var log = ServiceLocator.Log;

        var languageDir = AppPathsHelper.LanguagesFolder;
        var defaultFile = Path.Combine(languageDir, "Translation.resx");

        // With an empty ActiveLanguageFile, langFile equals defaultFile, so the same file is
        // populated twice: first with true, then with false.
        var langFile = string.IsNullOrEmpty(HacGlobal.Instance.ActiveLanguageFile)
                           ? defaultFile
                           : Path.Combine(languageDir, HacGlobal.Instance.ActiveLanguageFile);

        var translationProvider = new HeliumTranslationProvider();
        log.Info("DefaultFile:" + defaultFile);
        log.Info("LangFolder" + languageDir);
        // A missing file is only logged, not thrown, so startup continues.
        if (File.Exists(defaultFile))
        {
            translationProvider.PopulateFromFile(defaultFile, true);
        }
        else
        {
            log.Error("Cannot find lang: " + defaultFile);
        }

        if (File.Exists(langFile))
        {
            translationProvider.PopulateFromFile(langFile, false);
        }
        else
        {
            log.Error("Cannot find lang: " + langFile);
        }

        // Assigned even when neither file was found, leaving a provider with nothing populated.
        TranslationManager.Instance.TranslationProvider = translationProvider;
    }

    /// <inheritdoc />
    protected override void OnStartup(StartupEventArgs e)
    {
        ServiceLocator.Log.Info("Before OnStartup");
        // The main window is shown before base.OnStartup runs.
        new MainWindow().Show();
        base.OnStartup(e);
    }
    #endregion Methods
}
