/*
 * Always reports Windows as the host platform; AppBootstrapper registers it as the single
 * IPlatformProvider.
 */
using ZalreLia.Abstractions.Interfaces;

namespace HeliumAudioConverter.Classes
{
    public class HeliumConverterPlatformProvider : IPlatformProvider
    {
        public HostPlatforms GetHostPlatform => HostPlatforms.Windows;
    }
}
