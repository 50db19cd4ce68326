// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// Resolves instances from the application's container.
namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);

    /// <summary>Resolves the registration made under <paramref name="name"/>; throws if there is none.</summary>
    object Resolve(Type type, string name);
}
