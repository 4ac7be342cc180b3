/*
 * Tells the library which program hosts it and what that host supports.
 */
namespace ZalreLia.Abstractions.Interfaces;

public enum HostPlatforms
{
    Windows,
    HeliumAudioConverter
}

public interface IPlatformProvider
{
    HostPlatforms GetHostPlatform { get; }
    bool SupportsDsf { get; }
}
