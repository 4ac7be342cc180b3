/*
 * HeliumLanguage pairs a display name with a translation resource file name. AvailableLanguages
 * holds the list the options screen binds to, and that list is either deserialized from the
 * language index JSON or built by DefaultPopulate. DefaultPopulate starts from a fixed table of
 * fifteen languages, sorts it by display name and keeps only the entries whose file exists in the
 * languages folder beside the program.
 */
namespace HeliumConverter64.Helpers;

public class HeliumLanguage
{
    public string Filename { get; set; }

    public string DisplayName { get; set; }
}

public class AvailableLanguages
{
    /// <summary>
    /// Stays null until DefaultPopulate runs or the deserializer assigns it.
    /// </summary>
    public List<HeliumLanguage> Languages { get; set; }

    public void DefaultPopulate()
    {
        var langs = new List<HeliumLanguage>();
        var dir = AppPathsHelper.LanguagesFolder;

        // The sort is by display name, not file name, so English is not first: "Czech" comes
        // before "Deutsch", which comes before "English".
        var defaults = new List<HeliumLanguage>()
        {
            new HeliumLanguage() {DisplayName = "English", Filename = "Translation.resx"},
            new HeliumLanguage() {DisplayName = "Czech", Filename = "Translation.cs.resx"},
            new HeliumLanguage() {DisplayName = "Deutsch", Filename = "Translation.de.resx"},
            new HeliumLanguage() {DisplayName = "Greek", Filename = "Translation.gr.resx"},
            new HeliumLanguage() {DisplayName = "Espanol", Filename = "Translation.es.resx"},
            new HeliumLanguage() {DisplayName = "Finnish", Filename = "Translation.fi.resx"},
            new HeliumLanguage() {DisplayName = "Français", Filename = "Translation.fr.resx"},
            new HeliumLanguage() {DisplayName = "Italian", Filename = "Translation.it.resx"},
            new HeliumLanguage() {DisplayName = "Netherlands - Netherlands", Filename = "Translation.nl.resx"},
            new HeliumLanguage() {DisplayName = "Japanese", Filename = "Translation.ja.resx"},
            new HeliumLanguage() {DisplayName = "Russian", Filename = "Translation.ru.resx"},
            new HeliumLanguage() {DisplayName = "Portuguese (Brazil)", Filename = "Translation.br.resx"},
            new HeliumLanguage() { DisplayName = "Slovak", Filename = "Translation.sk.resx" },
            new HeliumLanguage() { DisplayName = "Swedish", Filename = "Translation.sv.resx" },
            new HeliumLanguage() { DisplayName = "Hungarian", Filename = "Translation.hu.resx" },
        }.OrderBy(x => x.DisplayName);

        // OrderBy is deferred, so the sort actually happens when this loop enumerates the list.
        foreach (var language in defaults)
        {
            var file = Path.Combine(dir, language.Filename);

            // A language whose resource file is missing is left out, even though it is in the
            // table above.
            if (File.Exists(file))
            {
                langs.Add(language);
            }
        }

        // If the languages folder is missing or holds none of the files, the result is an empty
        // list, not null.
        Languages = langs;
    }
}
