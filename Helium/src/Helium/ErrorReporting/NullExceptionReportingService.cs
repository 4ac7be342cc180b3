/*
 * Stands in for error reporting when it is not configured: it sends nothing.
 */
namespace Helium.ErrorReporting;

public class NullExceptionReportingService : IExceptionReportingService
{
}
