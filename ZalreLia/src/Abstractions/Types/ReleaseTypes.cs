/*
 * The kind of release a track belongs to, stored in tags as its decimal value. 0 means not set.
 */
namespace ZalreLia.Abstractions.Types;

public enum ReleaseTypes : byte
{
    NotSet = 0,
    Unspecified = NotSet,
    Compilation = 1,
    SoundtrackCompilation = 2,
    Anthology = 3
}
