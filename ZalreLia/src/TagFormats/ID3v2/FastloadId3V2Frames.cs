/*
 * Reports whether a frame ID is one of a fixed set of 25 IDs, using an exact, case-sensitive
 * hash-set lookup.
 */
namespace ZalreLia.TagFormats.ID3v2;

public static class FastloadId3V2Frames
{
    private static readonly HashSet<string> Frames = [ "AENC", "ASPI", "COMR", "ENCR", "EQU2", "ETCO", "GEOB", "GRID", "LINK", "MCDI", "MLLT", "OWNE", "PRIV", "PCNT", "POSS", "RBUF", "RVA2", "RVRB", "SEEK", "SIGN", "SYLT", "SYTC", "UFID", "USLT", "USER" ];

    public static bool IsFastloadFrame(string key)
    {
        return Frames.Contains(key);
    }
}
