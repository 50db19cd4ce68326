// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
namespace Prism.Modularity;

public static class ModuleCatalogExtensions
{
    public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog) where T : IModule
    {
        return catalog.AddModule(typeof(T));
    }
}
