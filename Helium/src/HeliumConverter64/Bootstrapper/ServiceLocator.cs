/*
 * Holds the application's single Autofac container in a static field and resolves services from
 * it. Every accessor fails until SetContainer has been called.
 */
using System;
using Autofac;
using Helium.Abstractions.Interfaces;
using ZalreLia.Abstractions.Interfaces;

namespace HeliumConverter64.Bootstrapper;

public class ServiceLocator
{
    private static IContainer _container;
    private static ServiceLocator _instance;

    public static void SetContainer(IContainer container)
    {
        _container = container ?? throw new ArgumentNullException(nameof(container));
    }

    /// <summary>
    /// Created lazily on first access. The only member that needs it is EncoderSettings.
    /// </summary>
    public static ServiceLocator Instance => _instance ??= new ServiceLocator();

    /// <summary>
    /// If called before SetContainer, _container is null and this throws NullReferenceException.
    /// </summary>
    public static T Resolve<T>() where T : class => _container.Resolve<T>();

    public static IImLog Log => Resolve<IImLog>();
    public IEncoderSettings EncoderSettings => Resolve<IEncoderSettings>();
    public static ISupportedFileExtensions SupportedFileExtensions => _container.Resolve<ISupportedFileExtensions>();
}
