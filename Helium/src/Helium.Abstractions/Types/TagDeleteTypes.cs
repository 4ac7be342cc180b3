namespace Helium.Abstractions.Types;

/// <summary>
/// The tag blocks a removal can name; the library's RemoveSpecificTags takes a list of them.
/// </summary>
public enum TagDeleteTypes
{
    Id3V2,
    Id3V1,
    Apev2,
    Lycics3V2,
    Wma,
    Riff,
    OggVorbis
}
