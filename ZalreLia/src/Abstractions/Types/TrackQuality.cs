/*
 * The quality of a copy. The lower-case names are the words stored in the "Songs-DB_Preference"
 * comment; each shares its value with the matching display name. All "no quality" names are 0.
 */
namespace ZalreLia.Abstractions.Types;

public enum TrackQuality : byte
{
    NotSet = 0,
    Unspecified = NotSet,
    unknown = NotSet,
    Excellent = 1,
    awesome = Excellent,
    VeryGood = 2,
    may_be_glitchy = VeryGood,
    Good = 3,
    probably_okay = Good,
    Fair = 4,
    maybe = Fair,
    Poor = 5,
    bad = Poor
}
