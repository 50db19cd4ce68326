// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
namespace Prism.Modularity;

public class ModuleCatalog : IModuleCatalog
{
    private readonly List<Type> modules = new List<Type>();

    public IEnumerable<Type> Modules => modules;

    public IModuleCatalog AddModule(Type moduleType)
    {
        if (!typeof(IModule).IsAssignableFrom(moduleType))
            throw new ArgumentException($"{moduleType.FullName} does not implement IModule.", nameof(moduleType));

        modules.Add(moduleType);
        return this;
    }
}
