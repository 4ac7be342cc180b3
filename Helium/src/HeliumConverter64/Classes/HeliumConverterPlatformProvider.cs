/*
 * Reports a fixed host platform to the tagging library and declares DSF support.
 */
using ZalreLia.Abstractions.Interfaces;

namespace HeliumConverter64.Classes;

public class HeliumConverterPlatformProvider : IPlatformProvider
{
    public HostPlatforms GetHostPlatform => HostPlatforms.HeliumAudioConverter;
    public bool SupportsDsf => true;
}
