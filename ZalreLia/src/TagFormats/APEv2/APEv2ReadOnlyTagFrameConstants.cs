/*
 * Two BPM key strings, kept apart from the main key constants.
 */
namespace ZalreLia.TagFormats.APEv2
{
    public class APEv2ReadOnlyTagFrameConstants
    {
        public const string MM_BPM = "MM/BPM";
        public const string WM_BPM = "WM/BPM";      
    }
}
