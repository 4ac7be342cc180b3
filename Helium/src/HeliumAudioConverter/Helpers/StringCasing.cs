/*
 * Names three casing options: as is, lower case, upper case.
 */
namespace HeliumAudioConverter.Helpers
{
    public enum StringCasing
    {
        Normal,
        Lower,
        Upper
    }
}
