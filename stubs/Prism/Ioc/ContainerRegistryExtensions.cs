// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
namespace Prism.Ioc;

public static class ContainerRegistryExtensions
{
    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
    {
        return registry.RegisterSingleton(typeof(T), typeof(T));
    }

    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry)
        where TTo : TFrom
    {
        return registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
    }

    /// <summary>Registers <typeparamref name="T"/> as the single instance that the factory creates on first use.</summary>
    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry, Func<object> factoryMethod)
    {
        return registry.RegisterSingleton(typeof(T), factoryMethod);
    }

    /// <summary>
    /// Registers a view for region navigation under its class name, the name that
    /// IRegionManager.RequestNavigate and RegisterViewWithRegion look it up by.
    /// </summary>
    public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry)
    {
        return registry.Register(typeof(object), typeof(TView), typeof(TView).Name);
    }
}
