/*
 * Prism module that registers the school-area views for region navigation so other code can
 * request them by name. Initialization does no further work.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using JalraTor.Modules.Escuelas.Views;

namespace JalraTor.Modules.Escuelas;

public class EscuelasModule : IModule
{
    private readonly IRegionManager regionManager;

    public EscuelasModule(IRegionManager regionManager)
    {
        this.regionManager = regionManager;
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }

    /// <summary>
    /// Registramos las vistas que tenemos apuntando a un Region.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // With no name given, each view is registered under its type name, so Core.ViewNames
        // entries used in RequestNavigate must equal these names to resolve.
        containerRegistry.RegisterForNavigation<Escuela>();
        containerRegistry.RegisterForNavigation<Moderadores>();
        containerRegistry.RegisterForNavigation<IUModerador>();
        containerRegistry.RegisterForNavigation<Profesores>();
        containerRegistry.RegisterForNavigation<IUProfesor>();
        containerRegistry.RegisterForNavigation<Grupos>();
        containerRegistry.RegisterForNavigation<IUGrupo>();
    }
}
