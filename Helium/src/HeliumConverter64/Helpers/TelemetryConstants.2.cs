/*
 * Groups fixed event-name strings into the nested static classes General and Main. Each value
 * starts with its group's name and an underscore, so names from different groups cannot collide.
 * Being const, the values are compiled into calling code.
 */
namespace HeliumConverter64.Helpers
{
    public static class TelemetryConstants
    {
        public static class General
        {
            public const string STARTUP_EVENT = "General_Startup";
        }

        /// <summary>
        /// The drop variants have names distinct from the plain add-folder and add-files names, so
        /// events from the two paths stay separable.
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
}
