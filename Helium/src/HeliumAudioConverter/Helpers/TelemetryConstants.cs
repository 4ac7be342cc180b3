/*
 * Holds telemetry event names in nested classes by area; each value is the area name, an
 * underscore and the action, such as "Main_AddFolderDrop". As constants they are compiled into the
 * code that uses them, so changing a value changes the event name that code reports.
 */
namespace HeliumAudioConverter.Helpers
{
    /// <summary>
    /// Telemetry event name constants.
    /// </summary>
    public static class TelemetryConstants
    {
        public static class General
        {
            public const string StartupEvent = "General_Startup";
        }

        public static class Main
        {
            public const string AddFolder         = "Main_AddFolder";
            public const string AddFiles          = "Main_AddFiles";
            public const string AddFolderDrop     = "Main_AddFolderDrop";
            public const string AddFilesDrop      = "Main_AddFilesDrop";
            public const string Convert           = "Main_Convert";
            public const string Remove            = "Main_Remove";
            public const string Properties        = "Main_Properties";
            public const string Website           = "Main_Website";
            public const string Options           = "Main_Options";
            public const string EncoderOptions    = "Main_EncoderOptions";
            public const string CheckForUpdates   = "Main_CheckForUpdates";
        }
    }
}
