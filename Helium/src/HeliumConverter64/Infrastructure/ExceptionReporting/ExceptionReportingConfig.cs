/*
 * Reads the error-reporting settings and decides whether reporting is configured. The template
 * carries the API key the Exceptionless client was given at start; a missing key or the
 * placeholder one means reporting stays off.
 */
using Exceptionless;
using Helium.ErrorReporting.Configuration;

namespace HeliumConverter64.Infrastructure.ExceptionReporting;

public static class ExceptionReportingConfig
{
    private const string PlaceholderKeyPrefix = "YOUR_";

    public static ExceptionReportingOptions BuildConfiguration()
    {
        return new ExceptionReportingOptions { ApiKey = ExceptionlessClient.Default.Configuration.ApiKey };
    }

    /// <summary>
    /// The options to report with, or null when the template has no real API key.
    /// </summary>
    public static ExceptionReportingOptions BuildExceptionReportingOptions(ExceptionReportingOptions template)
    {
        if (string.IsNullOrEmpty(template?.ApiKey) || template.ApiKey.StartsWith(PlaceholderKeyPrefix, StringComparison.Ordinal))
        {
            return null;
        }
        return new ExceptionReportingOptions { ApiKey = template.ApiKey };
    }
}
