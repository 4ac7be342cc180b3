/*
 * Base for string-keyed tag fields whose defaults report zero size, no existence, and no-op
 * loading and saving; subclasses override the protected hooks that FrameSize and Exists call.
 */
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats
{
    public class BaseTagField
    {
        public BaseTagField(string key)
        {
            this.Key = key;
        }

        /// <summary>
        /// Only readable through OffsetInStream; nothing here assigns it, so it stays zero unless a
        /// subclass sets it.
        /// </summary>
        protected long offsetInStream = 0;
        protected virtual void Clear() { }

        protected virtual long GetFrameSize()
        {
            return 0;
        }

        protected virtual bool GetExists() { return false; }

        public virtual void LoadFromStream(System.IO.Stream stream, bool unsynchroization = false)
        {
        }

        public virtual void SaveToStream(System.IO.Stream stream)
        {
        }

        public BaseTagField() : this(string.Empty) { }

        public long OffsetInStream { get => offsetInStream; }
        public long FrameSize { get => GetFrameSize(); }

        public string Key { get ; set; }

        public bool Exists { get => GetExists(); }
    }
}
