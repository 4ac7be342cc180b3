/*
 * Decides whether a key may be written as a WMA frame: four fixed names are refused, matched
 * case-sensitively, and any other key is allowed.
 */
namespace ZalreLia.AudioFormats.Wma
{
    public static class WmaHelpers
    {
        public static bool ValidWriteFrame(string key)
        {
            return key != "Signature_Name" && key != "DeviceConformanceTemplate"
                                           && key != "WMFSDKVersion"
                                           && key != "WMFSDKNeeded";
        }
    }
}
