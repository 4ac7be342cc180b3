/*
 * Binding source for one translation key. The constructor registers the object as a weak listener
 * for language changes; on each change it raises PropertyChanged for Value. Value calls
 * TranslationManager.Instance.Translate every time it is read, so bindings pick up the new
 * language. Dispose removes the listener, while the finalizer path removes nothing.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Helium.App.Infrastructure.Translation
{
    public class TranslationData : IWeakEventListener, INotifyPropertyChanged, IDisposable
    {
        private readonly string _key;

        public TranslationData(string key)
        {
            _key = key;
            LanguageChangedEventManager.AddListener(TranslationManager.Instance, this);
        }

        ~TranslationData()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                LanguageChangedEventManager.RemoveListener(TranslationManager.Instance, this);
        }

        /// <summary>
        /// Not cached: each read translates again.
        /// </summary>
        public object Value => TranslationManager.Instance.Translate(_key);

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Returning false tells WPF that events from other managers were not handled here.
            if (managerType != typeof(LanguageChangedEventManager)) return false;
            OnLanguageChanged(sender, e);
            return true;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
