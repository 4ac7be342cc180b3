/*
 * An audio file with its tags, as the factory hands it out; the concrete IMAudioFile carries the
 * getters and setters.
 */
namespace ZalreLia.Abstractions.Interfaces;

public interface IIMAudioFile
{
}
