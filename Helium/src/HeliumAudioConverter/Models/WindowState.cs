/*
 * Two states only; unlike System.Windows.WindowState, there is no Minimized.
 */
namespace HeliumAudioConverter.Models
{
    public enum WindowState
    {
        Normal,
        Maximized
    }
}
