/*
 * Integer tag field that exists only while Content is positive, so zero and negative values read
 * as absent.
 */
namespace ZalreLia.TagFormats
{
    public class BaseValueFrame : BaseTagField
    {
        protected override bool GetExists()
        {
            return Content > 0;
        }

        public int Content { get; set; }

        public void SetByString(string value)
        {
            // Unparsable text leaves Content unchanged: with Content 5, "abc" keeps 5.
            if (int.TryParse(value,out int number))
            {
                Content = number;
            }
        }
    }
}
