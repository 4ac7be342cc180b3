/*
 * Returns the AppDomain's base directory, under which LogService places its logs folder.
 */
using System;

namespace HeliumAudioConverter.Helpers
{
    public static class AppPathsHelper
    {
        public static string AppRootFolder
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }
    }
}
