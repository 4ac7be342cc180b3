/*
 * The log the library writes to; the program supplies it.
 */
namespace ZalreLia.Abstractions.Interfaces;

public interface IValviDexLogger
{
    void Debug(string message);
    void Info(string message);
    void Error(string message);
}
