using System;

namespace Helium.App.Infrastructure.Translation
{
    /// <summary>
    /// The program's one translation source. Assigning a provider raises LanguageChanged, so bound
    /// texts read themselves again.
    /// </summary>
    public class TranslationManager
    {
        private ITranslationProvider _translationProvider;

        public static TranslationManager Instance { get; } = new TranslationManager();

        public event EventHandler LanguageChanged;

        public ITranslationProvider TranslationProvider
        {
            get => _translationProvider;
            set
            {
                _translationProvider = value;
                LanguageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The provider's text for key, or null while no provider is set.
        /// </summary>
        public object Translate(string key)
        {
            return _translationProvider?.Translate(key);
        }
    }
}
