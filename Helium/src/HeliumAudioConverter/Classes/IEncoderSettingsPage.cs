namespace HeliumAudioConverter.Classes
{
    /// <summary>
    /// Interface for settings pages that can save their state.
    /// </summary>
    public interface IEncoderSettingsPage
    {
        /// <summary>
        /// Persists any unsaved changes.
        /// </summary>
        void SaveSettings();
    }
}
