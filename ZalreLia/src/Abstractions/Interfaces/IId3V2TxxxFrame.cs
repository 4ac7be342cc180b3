/*
 * Marks an ID3v2 user-defined text (TXXX) frame handed out by an audio file.
 */
namespace ZalreLia.Abstractions.Interfaces;

public interface IId3V2TxxxFrame
{
}
