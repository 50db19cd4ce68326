// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// IContainerProvider and IContainerRegistry on top of a Unity container.
using Prism.Ioc;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity;

internal sealed class UnityContainerAdapter : IContainerProvider, IContainerRegistry
{
    private readonly IUnityContainer container;

    public UnityContainerAdapter(IUnityContainer container)
    {
        this.container = container;
    }

    public object Resolve(Type type)
    {
        return container.Resolve(type, null);
    }

    public object Resolve(Type type, string name)
    {
        // The stub throws InvalidOperationException for a name with no registration; Prism 8's
        // Unity container extension reports failed resolution as ContainerResolutionException
        // instead.
        if (!container.IsRegistered(type, name))
            throw new InvalidOperationException($"Nothing is registered under the name \"{name}\" for {type.Name}.");
        return container.Resolve(type, name);
    }

    public IContainerRegistry RegisterSingleton(Type from, Type to)
    {
        container.RegisterType(from, to, null, new ContainerControlledLifetimeManager());
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod)
    {
        container.RegisterFactory(type, null, (_, _, _) => factoryMethod(), new ContainerControlledLifetimeManager());
        return this;
    }

    public IContainerRegistry Register(Type from, Type to, string name)
    {
        container.RegisterType(from, to, name, new TransientLifetimeManager());
        return this;
    }

    /// <summary>Registers an existing instance as the single one of <paramref name="type"/>.</summary>
    internal void RegisterInstance(Type type, object instance)
    {
        container.RegisterInstance(type, null, instance, new ContainerControlledLifetimeManager());
    }
}
