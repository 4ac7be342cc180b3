/*
 * Contract mapping a key to translated text and exposing the available cultures.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Helium.App.Infrastructure.Translation
{
    public interface ITranslationProvider
    {
        string Translate(string key);
        IEnumerable<CultureInfo> Languages { get; }
    }
}
