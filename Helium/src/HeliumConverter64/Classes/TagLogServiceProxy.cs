/*
 * Forwards the tag library's log calls to the application's logging service, which is looked up
 * from the service container on every call, so ServiceLocator.SetContainer must have run before
 * the first message is logged.
 */
using Helium.Abstractions.Interfaces;
using HeliumConverter64.Bootstrapper;
using ZalreLia.Abstractions.Interfaces;

namespace HeliumConverter64.Classes;

public class TagLogServiceProxy : IValviDexLogger
{
    /// <summary>
    /// No reference is cached here, so each call picks up whatever IImLog the container currently
    /// resolves.
    /// </summary>
    private static IImLog Logger => ServiceLocator.Resolve<IImLog>();

    public void Debug(string message)
    {
        Logger.Debug(message);
    }

    public void Info(string message)
    {
        Logger.Info(message);
    }

    public void Trace(string message)
    {
        Logger.Trace(message);
    }

    public void Warning(string message)
    {
        Logger.Warning(message);
    }

    public void Error(string message)
    {
        Logger.Error(message);
    }

    public void Error(string message, Exception exception)
    {
        Logger.Error(message, exception);
    }
}
