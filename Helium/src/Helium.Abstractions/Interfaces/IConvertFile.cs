namespace Helium.Abstractions.Interfaces;

/// <summary>The conversion engine that runs a batch of tracks.</summary>
public interface IConvertFile
{
}
