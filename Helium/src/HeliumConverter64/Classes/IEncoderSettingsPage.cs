/*
 * Encoder settings pages implement this to persist their values.
 */
namespace HeliumConverter64.Classes;

public interface IEncoderSettingsPage
{
    void SaveSettings();
}
