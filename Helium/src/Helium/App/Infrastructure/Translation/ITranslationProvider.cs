/*
 * Contract for supplying the available languages and translating text keys.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Helium.App.Infrastructure.Translation
{
    public interface ITranslationProvider
    {
        IEnumerable<CultureInfo> Languages { get; }
        string Translate(string key);
    }
}
