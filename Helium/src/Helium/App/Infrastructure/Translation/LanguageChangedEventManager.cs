/*
 * Relays TranslationManager's LanguageChanged event to listeners through WPF's weak event pattern,
 * so a subscription does not keep the listener alive. AddListener and RemoveListener go through
 * the single manager instance; WPF calls StartListening to hook the source's event and
 * StopListening to unhook it. Each raised event is passed to DeliverEvent, which forwards it to
 * the registered listeners.
 */
using System;
using System.Windows;

namespace Helium.App.Infrastructure.Translation
{
    public class LanguageChangedEventManager : WeakEventManager
    {
        public static void AddListener(TranslationManager source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(TranslationManager source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            DeliverEvent(sender, e);
        }

        protected override void StartListening(object source)
        {
            ((TranslationManager)source).LanguageChanged += OnLanguageChanged;
        }

        protected override void StopListening(object source)
        {
            ((TranslationManager)source).LanguageChanged -= OnLanguageChanged;
        }

        /// <summary>
        /// GetCurrentManager returns null on first use; the new instance is then registered with
        /// SetCurrentManager so later calls reuse it.
        /// </summary>
        private static LanguageChangedEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(LanguageChangedEventManager);
                var manager = (LanguageChangedEventManager)GetCurrentManager(managerType);
                if (manager != null) return manager;
                manager = new LanguageChangedEventManager();
                SetCurrentManager(managerType, manager);
                return manager;
            }
        }
    }
}
