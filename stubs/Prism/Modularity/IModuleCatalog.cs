// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// The modules to initialise, in the order they were added.
namespace Prism.Modularity;

public interface IModuleCatalog
{
    IEnumerable<Type> Modules { get; }

    IModuleCatalog AddModule(Type moduleType);
}
