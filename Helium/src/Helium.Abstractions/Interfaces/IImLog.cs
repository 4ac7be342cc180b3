namespace Helium.Abstractions.Interfaces;

/// <summary>
/// The program's log: one method per level.
/// </summary>
public interface IImLog
{
    void Debug(string message);
    void Info(string message);
    void Warning(string message);
    void Trace(string message);
    void Error(string message);
    void Error(string message, Exception exception);
}
