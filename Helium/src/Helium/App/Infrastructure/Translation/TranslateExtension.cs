/*
 * XAML markup extension that turns a key into a binding on a fresh TranslationData's Value. The
 * bound property therefore updates when that object raises PropertyChanged after a language
 * change.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Helium.App.Infrastructure.Translation
{
    public class TranslateExtension : MarkupExtension
    {
        private string _key;

        public TranslateExtension(string key)
        {
            _key = key;
        }

        /// <summary>
        /// Maps Key to the constructor's key parameter for XAML serialization.
        /// </summary>
        [ConstructorArgument("key")]
        public string Key
        {
            get => _key;
            set => _key = value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var translationData = new TranslationData(_key);
            var binding = new Binding("Value")
            {
                Source = translationData,
            };
            return binding.ProvideValue(serviceProvider);
        }
    }
}
