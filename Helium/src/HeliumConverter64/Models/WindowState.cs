/*
 * Two window states; Normal, being first, is the default value.
 */
namespace HeliumConverter64.Models
{
    public enum WindowState
    {
        Normal,
        Maximized
    }
}
