/*
 * Casing modes: unchanged, lower case or upper case.
 */
namespace HeliumConverter64.Helpers;

public enum StringCasing
{
    Normal = 0,
    Lower,
    Upper
}
