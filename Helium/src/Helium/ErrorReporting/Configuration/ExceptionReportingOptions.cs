/*
 * What error reporting needs to send: the API key of the project on the reporting server.
 */
namespace Helium.ErrorReporting.Configuration;

public class ExceptionReportingOptions
{
    public string ApiKey { get; set; }
}
