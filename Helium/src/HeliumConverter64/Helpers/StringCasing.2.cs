/*
 * Three casing options; Normal is first, so default(StringCasing) is Normal.
 */
namespace HeliumConverter64.Helpers
{
    public enum StringCasing
    {
        Normal,
        Lower,
        Upper
    }
}
