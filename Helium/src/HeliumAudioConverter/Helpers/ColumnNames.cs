/*
 * Each column header is looked up through TranslationHelper on every read, so headers follow the
 * active language. A key with no translation shows up as the key with a "zzz" prefix.
 */
namespace HeliumConverter64.Helpers;

public static class ColumnNames
{
    public static string Filename => TranslationHelper.GetString("Filename");

    public static string Artist => TranslationHelper.GetString("Artist");

    public static string Title => TranslationHelper.GetString("Title");

    public static string Album => TranslationHelper.GetString("Album");

    public static string Duration => TranslationHelper.GetString("Duration");

    public static string Bitrate => TranslationHelper.GetString("Bitrate");

    public static string Size => TranslationHelper.GetString("Size");

    public static string Format => TranslationHelper.GetString("Format");
}
