/*
 * Gives code that is not built by the container access to the Autofac container that
 * AppBootstrapper stores in the static Container field. Instance is created on first read. Every
 * property resolves from Container on each access, so services registered as single instances come
 * back as the same object and the rest come back new.
 */
using Autofac;
using Helium.Abstractions.Interfaces;
using ZalreLia.Abstractions.Interfaces;

namespace HeliumAudioConverter.Bootstrapper
{
    public class ServiceLocator
    {
        private static ServiceLocator _instance;
        public static ServiceLocator Instance => _instance ?? (_instance = new ServiceLocator());

        /// <summary>
        /// Must be assigned by AppBootstrapper.ConfigureApplication before Resolve or any property
        /// here is used.
        /// </summary>
        public static global::Autofac.IContainer Container;

        /// <summary>
        /// Autofac throws if T has no registration, so this never returns null for an unknown type.
        /// </summary>
        public T Resolve<T>() where T : class
        {
            return Autofac.ResolutionExtensions.Resolve<T>(Container);
        }

        public ILog Log
        {
            get
            {
                return this.Resolve<ILog>();
            }
        }

        public IEncoderSettings EncoderSettings
        {
            get
            {
                return this.Resolve<IEncoderSettings>();
            }
        }

        public Helium.Abstractions.Interfaces.IImTelemetryClient TelemetryClient
        {
            get
            {
                return this.Resolve<Helium.Abstractions.Interfaces.IImTelemetryClient>();
            }
        }

        public ZalreLia.Abstractions.Interfaces.ISupportedFileExtensions SupportedFileExtensions
        {
            get
            {
                return Autofac.ResolutionExtensions.Resolve< ZalreLia.Abstractions.Interfaces.ISupportedFileExtensions>(Container);
            }
        }
    }
}
