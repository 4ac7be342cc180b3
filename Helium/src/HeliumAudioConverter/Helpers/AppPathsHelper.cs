/*
 * Builds the fixed file system locations the program uses. A per-user folder under roaming
 * application data holds the settings file, the encoder settings and the language index. The temp
 * folder sits under the system temp path, and the languages folder sits beside the executable. Two
 * helpers add or remove a trailing backslash.
 */
namespace HeliumConverter64.Helpers;

public static class AppPathsHelper
{
    private const string AppVersion = "2.0";

    private static string AppName => "Helium Converter";

    private static string GetAppDataFolder()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Northwind Labs", AppName);
    }

    /// <summary>
    /// Every path property is computed again on each read; none of them creates its folder.
    /// </summary>
    public static string AppRootFolder => GetAppDataFolder();

    /// <summary>
    /// The translation files ship with the program, in the languages folder beside it.
    /// </summary>
    public static string LanguagesFolder => Path.Combine(AppContext.BaseDirectory, "languages");

    public static string AppSettingsFile => Path.Combine(AppRootFolder, "hac.json");

    public static string EncoderSettingsFile => Path.Combine(AppRootFolder, "encoder.json");

    public static string LanguageIndexFile => Path.Combine(AppRootFolder, "languages6.json");

    public static string GetTempFolder()
    {
        return Path.Combine(Path.GetTempPath(), AppName);
    }

    public static string IncludeTrailingBackslash(string path)
    {
        if (!path.EndsWith("\\"))
        {
            return path + "\\";
        }
        return path;
    }

    public static string ExcludeTrailingBackslash(string path)
    {
        // TrimEnd removes every trailing backslash, so "C:\a\\" becomes "C:\a" and "C:\" becomes
        // "C:".
        return path.TrimEnd('\\');
    }
}
