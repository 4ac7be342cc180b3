/*
 * The service that sends the program's unhandled errors to the error-reporting server.
 */
namespace Helium.ErrorReporting;

public interface IExceptionReportingService
{
}
