// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
namespace Prism.Ioc;

public static class ContainerProviderExtensions
{
    public static T Resolve<T>(this IContainerProvider provider)
    {
        return (T)provider.Resolve(typeof(T));
    }
}
