// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// Adds registrations to the application's container (the generic forms are extensions).
namespace Prism.Ioc;

public interface IContainerRegistry
{
    IContainerRegistry RegisterSingleton(Type from, Type to);

    IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod);

    /// <summary>Registers <paramref name="to"/> under a name; each resolve creates a new instance.</summary>
    IContainerRegistry Register(Type from, Type to, string name);
}
