/*
 * Single-method contract: implementers provide a parameterless, void SaveSettings method.
 */
namespace HeliumConverter64.Classes
{
    public interface IEncoderSettingsPage
    {
        void SaveSettings();
    }
}
