/*
 * Picture types to and from their names, which are also the APEv2 picture item keys.
 */
using ZalreLia.Abstractions.Types;

namespace ZalreLia.Abstractions.Helpers;

public static class TagHelpers
{
    /// <summary>
    /// The name of the type, e.g. "Cover Art (Front)" for FrontCover.
    /// </summary>
    public static string PictureTypeDisplayName(this ImPictureTypes pictureType)
    {
        var index = (int)pictureType;
        return index < PictureTagTypes.PictureTypes.Length
            ? PictureTagTypes.PictureTypes[index]
            : PictureTagTypes.PictureTypes[(int)ImPictureTypes.Other];
    }

    /// <summary>
    /// The type whose name matches the text, ignoring case; Other when none does.
    /// </summary>
    public static ImPictureTypes GetPictureTypeFromString(this string name)
    {
        var index = Array.FindIndex(PictureTagTypes.PictureTypes,
            k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
        return index < 0 ? ImPictureTypes.Other : (ImPictureTypes)index;
    }
}
