/*
 * A stand-in for the Bass.Net wrapper's registration class. It accepts no key: the stand-in never
 * becomes registered, whatever the caller hands it.
 */
namespace Un4seen.Bass;

public static class BassNet
{
    /// <summary>
    /// Takes the licensee's email and key. The stand-in knows no valid key, so nothing changes.
    /// </summary>
    public static void Registration(string email, string registrationKey)
    {
    }
}
