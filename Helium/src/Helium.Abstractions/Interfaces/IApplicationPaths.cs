namespace Helium.Abstractions.Interfaces;

/// <summary>The program's settings object that knows its folders.</summary>
public interface IApplicationPaths
{
}
