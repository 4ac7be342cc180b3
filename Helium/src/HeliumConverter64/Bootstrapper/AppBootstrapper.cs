/*
 * Builds the Autofac container for the application and hands it to ServiceLocator, which must
 * happen before any service is resolved. Exception reporting comes from a module when
 * configuration produces options. Otherwise a do-nothing reporting service fills the same
 * interface. Most services are shared single instances. Conversion items and audio-file factories
 * are created anew on every resolve.
 */
using Autofac;
using Helium.Core.Utils.Win.Convert;
using Helium.Abstractions.Interfaces;
using HeliumConverter64.Classes;
using HeliumConverter64.Helpers;
using HeliumConverter64.Infrastructure.ExceptionReporting;
using ZalreLia.Abstractions.Factories;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Factories;
using ZalreLia.Helpers;
using Helium.ErrorReporting;
using Helium.ErrorReporting.Autofac;
using Helium.ErrorReporting.Configuration;


namespace HeliumConverter64.Bootstrapper;

public class AppBootstrapper
{
    public static void ConfigureApplication()
    {
        var builder = new ContainerBuilder();

        var template = ExceptionReportingConfig.BuildConfiguration();
        var options = ExceptionReportingConfig.BuildExceptionReportingOptions(template);

        // Null options, meaning reporting is not configured, still leave
        // IExceptionReportingService resolvable through the null implementation.
        if (options is not null)
        {
            builder.RegisterModule(new ExceptionReportingModule(options));
        }
        else
        {
            builder.RegisterInstance(new NullExceptionReportingService())
                .As<IExceptionReportingService>()
                .SingleInstance();
        }

        builder.RegisterType<HeliumConverterPlatformProvider>()
            .As<IPlatformProvider>().SingleInstance();
        builder.RegisterType<SupportedFileExtensions>()
            .As<ISupportedFileExtensions>()
            .SingleInstance();
        builder.RegisterType<LogService>().As<IImLog>().SingleInstance();
        // Not marked SingleInstance, so the lambda runs on each resolve and returns whatever
        // HacGlobal.Instance holds at that moment.
        builder.Register(_ => HacGlobal.Instance).As<IApplicationPaths>(); 
        builder.RegisterType<TagLogServiceProxy>().As<IValviDexLogger>().SingleInstance();
        // The audio-file factory reads the tag settings from HacGlobal and maps no custom fields.
        builder.Register(_ => HacGlobal.Instance).As<IIMTagSettings>();
        builder.RegisterType<CustomFieldMapper>().As<ICustomFieldMapper>().SingleInstance();
        builder.RegisterType<IMAudioFileFactory>().As<IIMAudioFileFactory>();
        builder.RegisterType<ImTelemetryClient>().As<IImTelemetryClient>().SingleInstance();
        builder.RegisterType<EncoderSettings>()
            .As<IEncoderSettings>()
            .SingleInstance();
        builder.RegisterType<ConvertItem>().As<IConvertItem>();
        builder.RegisterType<ConvertFile>().As<IConvertFile>();
        // Registering ConvertFile again as itself lets callers resolve the concrete type, which
        // the As<IConvertFile> registration alone does not expose.
        builder.RegisterType<ConvertFile>();
        
        ServiceLocator.SetContainer(builder.Build());
    }
}
