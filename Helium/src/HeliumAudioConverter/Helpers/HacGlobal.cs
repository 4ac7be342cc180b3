/*
 * Holds the process-wide settings in one lazily loaded object, which also answers the tagging
 * library's settings queries and the application-path interface. The first read of Instance loads
 * hac.json, falling back to defaults when the file is missing, empty or unreadable as JSON. It
 * then runs EnsureFolders, which creates the per-user and temp folders and sets TempPath, and
 * EnsureLanguagesIndexFile, which rebuilds the language index. SaveSettings writes the instance
 * back to the same file. Many tagging members are fixed expression-bodied values with no setter.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using HeliumConverter64.Models;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;

namespace HeliumConverter64.Helpers;

public class HacGlobal : IIMTagSettings, Helium.Abstractions.Interfaces.IApplicationPaths
{
    private string _tempPath;
    private static HacGlobal _instance;
    private static readonly object LockObject = new object();
    public HacGlobal()
    {
        DateTime now = DateTime.Now;
        // The name is "hac-" followed by a four-digit year and then two-digit month, day, hour,
        // minute and second, separated by dashes. The deserializer also calls this constructor,
        // and JsonIgnore keeps the name out of the settings file, so each run gets a name based on
        // its own start time.
        LogFilename = string.Format("{6}-{0:0000}-{1:00}-{2:00}-{3:00}-{4:00}-{5:00}.txt", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, "hac");
    }

    public bool UseOldDialogs { get; set; }

    public bool HasBeenStarted { get; set; }

    public bool DeleteSourceFiles { get; set; }

    public int ConvertToConvertConflictMode { get; set; }

    public bool ConvertToOutputToSamePath { get; set; }

    public int ConvertToEncodingMode { get; set; }

    public string LastUsedFolder { get; set; }

    public string OutputFolder { get; set; }

    public Dictionary<string, WindowStateHolder> WindowStates { get; set; }

    public string ActiveLanguageFile { get; set; }

    [JsonIgnore]
    public string LogFilename { get; set; }

    public bool ExtendedLogging { get; set; }

    public bool UseLightTheme { get; set; }

    public bool SaveBpmAsInt { get; }

    public bool ClearId3v1 => false;

    public bool DoNotClearApeTagsWhenSavingId3v2 => true;

    public bool SaveAsId3v23 => false;

    public int ForceRatingUserId { get; set; }

    public string ActiveUserName { get; set; }

    public int ActiveUserId { get; set; }

    public bool IsDefaultUser { get; set; }

    public bool ApplyUnmatchedRating { get; set; }

    public bool SaveAPICDescInUnicode => true;

    public bool StoreITunesTags => true;

    public string ActiveAudioFile { get; set; }

    public string WmaArtistSeparator => " & ";

    public bool PadTrackNumbersWithZeros => true;

    public bool ForceClearWaveIntergerTags => true;

    public bool UpdateFileTimeOnSave => false;

    public bool RemoveExistingVorbisFieldsOnSave { get; set; }

    public bool ForceSaveGainTags { get; set; }

    public bool SaveTaggingTime => true;

    public bool ForceClearSubtracks { get; set; }

    public bool SaveVorbisArtistsSeparated => false;

    public bool OverrideReadOnlyAttributeOnSave => true;

    public IUserManager UserManager => null;

    public bool AvoidLoadingPictureData { get; set; }

    public string TempPath
    {
        get
        {
            // Every read creates the folder if needed, so callers can write to it straight away.
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(_tempPath);
            return _tempPath;
        }
        set
        {
            _tempPath = value;
        }
    }

    public bool UseOldOggReader => false;

    /// <summary>
    /// Returns a new, empty dictionary on every read.
    /// </summary>
    public Dictionary<ReleaseTypes, string> ReleaseTypeMapper => new Dictionary<ReleaseTypes, string>();

    public bool FallbackYear => true;

    public bool ConvertTdrcToTyer { get; }

    public bool SaveInCompatibleID3v2Mode { get; set; }

    /// <summary>
    /// Defaults to true when the settings file has no value for it.
    /// </summary>
    public bool ClearTracklistOnAddFiles { get; set; } = true;

    public static void SaveSettings()
    {
        var path = AppPathsHelper.AppSettingsFile;

        try
        {
            // Serializing Instance loads the settings first if nothing has read them yet. Write
            // errors are swallowed, so a failed save leaves the previous file in place.
            var json = JsonSerializer.Serialize(Instance);
            File.WriteAllText(path, json);
        }
        catch
        {
            //ignored
        }
    }

    public static void EnsureFolders()
    {
        // The per-user folder must exist before EnsureLanguagesIndexFile writes the index and
        // before SaveSettings writes hac.json.
        Directory.CreateDirectory(AppPathsHelper.AppRootFolder);

        // Ensure temp directory by default
        var tempDir = AppPathsHelper.GetTempFolder();

        if (!Directory.Exists(tempDir))
        {
            Directory.CreateDirectory(tempDir);
        }

        // Runs after the settings are loaded, so a TempPath read from hac.json is replaced by the
        // default temp folder with a trailing backslash.
        _instance.TempPath = AppPathsHelper.IncludeTrailingBackslash(tempDir);
    }

    /// <summary>
    /// Rebuilds the index on every load from the files actually present. If the write fails, the
    /// file may be missing, and OptionsViewModel then falls back to DefaultPopulate itself.
    /// </summary>
    private static void EnsureLanguagesIndexFile()
    {
        //try and delete previously saved file
        if (File.Exists(AppPathsHelper.LanguageIndexFile))
        {
            try
            {
                File.Delete(AppPathsHelper.LanguageIndexFile);
            }
            catch (Exception)
            {
                //ignored if locked 
            }
        }

        //create default file
        var langs = new AvailableLanguages();
        langs.DefaultPopulate();

        var json = JsonSerializer.Serialize(langs);

        try
        {
            File.WriteAllText(AppPathsHelper.LanguageIndexFile, json);
        }
        catch
        {

        }

        // Without a saved choice, the English resource file becomes the active language.
        if (string.IsNullOrEmpty(_instance.ActiveLanguageFile))
        {
            _instance.ActiveLanguageFile = "Translation.resx";
        }
    }
    public static HacGlobal Instance
    {
        get
        {
            // The lock keeps concurrent first reads from loading the file twice. The helpers use
            // _instance directly because it is already assigned by the time they run.
            lock (LockObject)
            {
                if (_instance == null)
                {
                    if (File.Exists(AppPathsHelper.AppSettingsFile))
                    {
                        var json = File.ReadAllText(AppPathsHelper.AppSettingsFile);
                        if (string.IsNullOrEmpty(json))
                        {
                            _instance = new HacGlobal();
                        }
                        else
                        {
                            try
                            {
                                _instance = JsonSerializer.Deserialize<HacGlobal>(json);
                            }
                            catch
                            {
                                _instance = new HacGlobal();
                            }
                        }
                    }
                    else
                    {
                        _instance = new HacGlobal();
                    }

                    EnsureFolders();
                    EnsureLanguagesIndexFile();
                }

                // This is checked on every access, so settings files without WindowStates still
                // yield a usable dictionary.
                if (_instance.WindowStates == null)
                {
                    _instance.WindowStates = new Dictionary<string, WindowStateHolder>();
                }
            }

            return _instance;
        }
    }

    public bool ReadAlbumArtistFromTPE2 { get; set; }
}
