/*
 * Prism module that registers this module's views for navigation and then shows the home view in
 * the "ContentRegion" region. Prism calls RegisterTypes before OnInitialized, so every view is
 * registered before the first navigation request runs.
 */
using JalraTor.Core;
using JalraTor.Modules.Main.Views;

using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace JalraTor.Modules.Main
{
    public class MainModule : IModule
    {
        private readonly IRegionManager regionManager;

        public MainModule(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {

            // ViewNames.HomeView has to equal one of the names registered in RegisterTypes, or the
            // region has no view to resolve.
            regionManager.RequestNavigate("ContentRegion", ViewNames.HomeView);


        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // With no explicit name, each view is registered under its class name, which is the
            // key RequestNavigate looks up.
            containerRegistry.RegisterForNavigation<Home>();
            containerRegistry.RegisterForNavigation<Alumnos>();
            containerRegistry.RegisterForNavigation<IUAlumno>();
            containerRegistry.RegisterForNavigation<PerfilAlumno>();
            containerRegistry.RegisterForNavigation<BusquedaTutor>();
            containerRegistry.RegisterForNavigation<Tutores>();
            containerRegistry.RegisterForNavigation<PerfilTutor>();
            containerRegistry.RegisterForNavigation<Notificaciones>();
            containerRegistry.RegisterForNavigation<Reportes>();

        }
    }
}
