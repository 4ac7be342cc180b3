namespace Helium.Abstractions.Interfaces;

/// <summary>One track's conversion job.</summary>
public interface IConvertItem
{
}
