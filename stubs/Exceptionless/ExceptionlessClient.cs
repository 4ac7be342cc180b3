/*
 * Stand-in for the Exceptionless error-reporting client. It sends nothing anywhere: it holds the
 * configuration the program sets.
 */
namespace Exceptionless;

public class ExceptionlessClient
{
    public static ExceptionlessClient Default { get; } = new ExceptionlessClient();

    public ExceptionlessConfiguration Configuration { get; } = new ExceptionlessConfiguration();
}

public class ExceptionlessConfiguration
{
    public string ApiKey { get; set; }
}

public static class ExceptionlessClientExtensions
{
    /// <summary>
    /// The real client reads its settings from the app's configuration files; the stand-in has none
    /// to read.
    /// </summary>
    public static void ReadAllConfig(this ExceptionlessConfiguration configuration)
    {
    }

    /// <summary>
    /// The real client starts listening for unhandled errors here; the stand-in sends nothing, so
    /// it has nothing to start.
    /// </summary>
    public static void Register(this ExceptionlessClient client, bool showDialog = true)
    {
    }
}
