/*
 * One rating: the rater's e-mail and a rating byte (0 = none, 1 worst .. 255 best).
 */
namespace ZalreLia.Abstractions.Interfaces;

public interface IId3V2POPMFrame
{
    string EMail { get; }
    byte Rating { get; }
}
