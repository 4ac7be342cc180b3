/*
 * Error reporting through the Exceptionless client: hands the configured API key to the client.
 */
using Exceptionless;
using Helium.ErrorReporting.Configuration;

namespace Helium.ErrorReporting;

public class ExceptionlessReportingService : IExceptionReportingService
{
    public ExceptionlessReportingService(ExceptionReportingOptions options)
    {
        ExceptionlessClient.Default.Configuration.ApiKey = options.ApiKey;
    }
}
