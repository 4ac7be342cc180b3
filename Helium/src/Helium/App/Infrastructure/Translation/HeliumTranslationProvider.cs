/*
 * Supplies translated strings from XML resource files whose data elements carry a name attribute
 * and a value child. Two static dictionaries with case-insensitive keys hold the active language
 * and a default fallback. Translate strips recognised formatting suffixes from the key, looks the
 * key up in the active data, then in the default data, and applies the chosen transform. A key
 * that is not found, or any failure during lookup, yields the key prefixed with "!zzz".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Helium.App.Infrastructure.Translation
{
    public class HeliumTranslationProvider : ITranslationProvider
    {
        /// <summary>
        /// Static, so all instances share both tables; loading through any instance replaces the
        /// table that every instance uses.
        /// </summary>
        private static Dictionary<string, string> TranslationData { get; set; }
        private static Dictionary<string, string> DefaultTranslationData { get; set; }

        public void PopulateFromFile(string filename, bool isDefault)
        {
            // A new dictionary replaces the old one outright, so a load never merges with an
            // earlier file.
            if (isDefault)
                DefaultTranslationData = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            else
                TranslationData = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            // Entries without a name are skipped, a missing value becomes an empty string, and a
            // repeated name keeps its last value. XDocument.Load throws on a missing or malformed
            // file, which leaves the freshly created table empty.
            foreach (var entry in XDocument.Load(filename).Root.Descendants("data").Select(c => new KeyValuePairHelper { Key = c.Attribute("name")?.Value ?? string.Empty, Value = c.Element("value")?.Value ?? string.Empty }))
                if (!string.IsNullOrEmpty(entry.Key))
                    if (isDefault)
                        DefaultTranslationData[entry.Key] = entry.Value;
                    else
                        TranslationData[entry.Key] = entry.Value;
        }

        /// <summary>
        /// Builds a new list on every access.
        /// </summary>
        public IEnumerable<System.Globalization.CultureInfo> Languages =>
            new List<System.Globalization.CultureInfo> { new System.Globalization.CultureInfo("se-se"), new System.Globalization.CultureInfo("en-en"), };

        public string Translate(string key)
        {
            // Only the active table is checked here; if the default table was never loaded, its
            // ContainsKey throws inside the try and the result is "!zzz" plus the key.
            if (TranslationData == null)
                return "[no_translation]";
            if (string.IsNullOrEmpty(key))
                return "[null]";
            // Exact, case-sensitive match that bypasses lookup and returns the key unchanged.
            if (key.Equals("Export to Excel..."))
                return key;
            try
            {
                var transform = TextTransforms.None;
                // The suffix checks run in a fixed order, each stripping its suffix if present,
                // and the last one stripped sets the transform. "Save_ENDINGDOTS_ASUPPER" loses
                // _ASUPPER, then _ENDINGDOTS, and ends as key "Save" with EndingDots;
                // "Save_ASUPPER_ENDINGDOTS" only loses _ENDINGDOTS and looks up "Save_ASUPPER".
                if (key.EndsWith("_ASUPPER"))
                {
                    transform = TextTransforms.Upper;
                    // 8 is the length of "_ASUPPER" and of "_ASLOWER"; 12 below is the length of
                    // "_ENDINGCOLON".
                    key = key.Substring(0, key.Length - 8);
                }

                if (key.EndsWith("_ASLOWER"))
                {
                    transform = TextTransforms.Lower;
                    key = key.Substring(0, key.Length - 8);
                }
                if (key.EndsWith("_ENDINGCOLON"))
                {
                    transform = TextTransforms.EndingColon;
                    key = key.Substring(0, key.Length - 12);
                }
                if (key.EndsWith("_ENDINGDOTS"))
                {
                    transform = TextTransforms.EndingDots;
                    key = key.Substring(0, key.Length - "_ENDINGDOTS".Length);
                }

                if (TranslationData.ContainsKey(key))
                {
                    var data = TranslationData[key];
                    switch (transform)
                    {
                        case TextTransforms.None:
                            return data;
                        case TextTransforms.Upper:
                            // Invariant casing, so the result does not depend on the current
                            // culture.
                            return data.ToUpperInvariant();
                        case TextTransforms.Lower:
                            return data.ToLowerInvariant();
                        case TextTransforms.EndingColon:
                            return data + ":";
                        case TextTransforms.EndingDots:
                            return data + "...";
                    }
                }
                if (DefaultTranslationData.ContainsKey(key))
                {
                    var data = DefaultTranslationData[key];
                    switch (transform)
                    {
                        case TextTransforms.None:
                            return data;
                        case TextTransforms.Upper:
                            return data.ToUpperInvariant();
                        case TextTransforms.Lower:
                            return data.ToLowerInvariant();
                        case TextTransforms.EndingColon:
                            return data + ":";
                        case TextTransforms.EndingDots:
                            return data + "...";
                    }
                }
            }
            catch
            {
                return "!zzz" + key;
            }
            return "!zzz" + key;
        }

        private enum TextTransforms
        {
            None, Upper, Lower, EndingColon, EndingDots
        }

        private class KeyValuePairHelper
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }
    }
}
