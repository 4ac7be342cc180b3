/*
 * Marks an ID3v2 comment frame handed out by, and back to, an audio file.
 */
namespace ZalreLia.Abstractions.Interfaces;

public interface IId3V2CommFrame
{
}
