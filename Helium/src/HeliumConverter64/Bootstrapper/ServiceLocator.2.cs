/*
 * Holds one static Autofac container so any code can resolve services; SetContainer must run
 * before Resolve or any property, since all of them read that shared container.
 */
namespace HeliumConverter64.Bootstrapper
{
    using System;
    using Autofac;
    using Helium.Abstractions.Interfaces;

    public class ServiceLocator
    {
        private static IContainer _container;
        private static ServiceLocator _instance;

        /// <summary>
        /// Sets the Autofac container to use for dependency resolution.
        /// </summary>
        public static void SetContainer(IContainer container)
        {
            // Null is rejected, so a later call can only replace the container with a real one.
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public static ServiceLocator Instance => _instance ?? (_instance = new ServiceLocator());

        public static T Resolve<T>() where T : class
        {
            return _container.Resolve<T>();
        }

        /// <summary>
        /// Resolves on every access, so whether callers share one logger depends on its
        /// registration.
        /// </summary>
        public static ILog Log => Resolve<ILog>();

        /// <summary>
        /// Though an instance member, it reads the same static container.
        /// </summary>
        public IEncoderSettings EncoderSettings => Resolve<IEncoderSettings>();

        public static ZalreLia.Abstractions.Interfaces.ISupportedFileExtensions SupportedFileExtensions =>
            _container.Resolve<ZalreLia.Abstractions.Interfaces.ISupportedFileExtensions>();
    }
}
