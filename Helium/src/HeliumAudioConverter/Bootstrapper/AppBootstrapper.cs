/*
 * Builds the Autofac container for the converter and hands it to ServiceLocator, so
 * ConfigureApplication must run before anything resolves a service. Shared services such as
 * logging, encoder settings, telemetry and the platform and extension providers are registered as
 * single instances. The audio file factory and the conversion item and file types give a new
 * object on each resolve.
 */
using Autofac;
using Autofac.Builder;
using HeliumAudioConverter.Classes;
using HeliumAudioConverter.Helpers;
using Helium.Core.Utils.Win.Convert;
using Helium.Abstractions.Interfaces;
using System;
using ZalreLia.Helpers;
using ZalreLia.Factories;
using ZalreLia.Abstractions.Factories;

namespace HeliumAudioConverter.Bootstrapper
{
    public class AppBootstrapper
    {
        public AppBootstrapper()
        {
        }

        public void ConfigureApplication()
        {
            ContainerBuilder builder = new ContainerBuilder();

            builder.RegisterType<HeliumConverterPlatformProvider>().As<ZalreLia.Abstractions.Interfaces.IPlatformProvider>().SingleInstance();

            builder.RegisterType<SupportedFileExtensions>().As<ZalreLia.Abstractions.Interfaces.ISupportedFileExtensions>().SingleInstance();
            builder.RegisterType<LogService>().As<ILog>().SingleInstance();

            // The lambda runs on each resolve and returns whatever HacGlobal.Instance holds, so
            // the container never constructs the paths object itself.
            builder.Register((c) => HacGlobal.Instance).As<IApplicationPaths>();
            builder.RegisterType<TagLogServiceProxy>().As<ZalreLia.Abstractions.Interfaces.IValviDexLogger>().SingleInstance();
            builder.RegisterType<IMAudioFileFactory>().As<IIMAudioFileFactory>();
            builder.RegisterType<EncoderSettings>().As<IEncoderSettings>().SingleInstance();

            builder.RegisterType<ImTelemetryClient>().As<Helium.Abstractions.Interfaces.IImTelemetryClient>().SingleInstance();

            builder.RegisterType<ConvertItem>().As<IConvertItem>();
            builder.RegisterType<ConvertFile>().As<IConvertFile>();
            builder.RegisterType<Helium.Core.Utils.Win.Convert.ConvertFile>();

            // Assigning the static field is what makes every ServiceLocator lookup work; calling
            // this method again replaces the container along with all its single instances.
            ServiceLocator.Container = builder.Build(ContainerBuildOptions.None);
            return;
        }
    }
}
