/*
 * A stand-in for the BASSmix add-on's wrapper class. The program only imports its namespace, so
 * the class has no members.
 */
namespace Un4seen.BassMix;

public static class BassMix
{
}
