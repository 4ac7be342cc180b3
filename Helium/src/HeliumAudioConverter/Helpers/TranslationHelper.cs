/*
 * Looks up a key through the TranslationManager singleton and applies the requested casing. A
 * missing translation returns the key with a "zzz" prefix, so "Title" becomes "zzzTitle" and
 * stands out in the interface.
 */
using Helium.App.Infrastructure.Translation;

namespace HeliumConverter64.Helpers;

public static class TranslationHelper
{
    public static string GetString(string key, StringCasing casing = StringCasing.Normal)
    {
        var translated = TranslationManager.Instance.Translate(key);

        if (translated == null)
        {
            return "zzz" + key; //show in Gui flagging missing translations
        }

        var str = (string)translated;

        // A casing value not handled by the switch leaves this empty string as the result. ToLower
        // and ToUpper below use the current culture.
        string result = string.Empty;

        switch (casing)
        {
            case StringCasing.Normal:
                result = str;
                break;
            case StringCasing.Lower:
                result = str.ToLower();
                break;
            case StringCasing.Upper:
                result = str.ToUpper();
                break;
        }

        return result;
    }
}
