/*
 * Text tag field that exists only while Content is non-empty.
 */
namespace ZalreLia.TagFormats
{
    public class BaseTextFrame : BaseTagField
    {

        protected override bool GetExists()
        {
            return !string.IsNullOrEmpty(Content);
        }

        /// <summary>
        /// Subclasses may override this; the base version just assigns Content, same as the setter.
        /// </summary>
        public virtual void SetContent(string content)
        {
            Content = content;
        }

        public string Content { get; set; }

    }
}
