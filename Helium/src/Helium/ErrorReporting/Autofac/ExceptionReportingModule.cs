/*
 * Registers error reporting with its options: the Exceptionless-backed service as the single
 * IExceptionReportingService.
 */
using Autofac;
using Helium.ErrorReporting.Configuration;

namespace Helium.ErrorReporting.Autofac;

public class ExceptionReportingModule : Module
{
    private readonly ExceptionReportingOptions _options;

    public ExceptionReportingModule(ExceptionReportingOptions options)
    {
        _options = options;
    }

    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterInstance(_options);
        builder.RegisterType<ExceptionlessReportingService>().As<IExceptionReportingService>().SingleInstance();
    }
}
