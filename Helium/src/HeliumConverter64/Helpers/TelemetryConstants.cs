/*
 * Telemetry event names grouped by area. Each value is the area name, an underscore and the
 * action, so "Main_Convert" is the Convert action in Main. The values are the exact strings
 * recorded for each event.
 */
namespace HeliumConverter64.Helpers;

public static class TelemetryConstants
{
    public static class General
    {
        public const string STARTUP_EVENT = "General_Startup";
    }
    /// <summary>
    /// Names for actions in the main window, including separate events for adding by dialog and by
    /// drag-and-drop.
    /// </summary>
    public static class Main
    {
        public const string ADD_FOLDER = "Main_AddFolder";
        public const string ADD_FILES = "Main_AddFiles";
        public const string ADD_FOLDER_DROP = "Main_AddFolderDrop";
        public const string ADD_FILES_DROP = "Main_AddFilesDrop";
        public const string CONVERT = "Main_Convert";
        public const string REMOVE = "Main_Remove";
        public const string PROPERTIES = "Main_Properties";
        public const string WEBSITE = "Main_Website";
        public const string OPTIONS = "Main_Options";
        public const string ENCODER_OPTIONS = "Main_EncoderOptions";
        public const string CHECK_FOR_UPDATES = "Main_CheckForUpdates";
    }
}
