using Helium.Abstractions.Interfaces;

namespace HeliumAudioConverter.Classes
{
    /// <summary>
    /// Stub implementation of ICustomGainSettings. No custom gain tools available in this build.
    /// </summary>
    public class CustomGainSettings : ICustomGainSettings
    {
        public string CustomGainApp => string.Empty;
        public string CustomGainArgsTrack => string.Empty;
        public string CustomGainArgsAlbum => string.Empty;
        public bool HasCustomTool => false;

        /// <summary>
        /// Each access builds a new instance; this does no harm because every member returns a
        /// constant.
        /// </summary>
        public static CustomGainSettings Instance => new CustomGainSettings();
    }
}
