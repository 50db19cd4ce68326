/*
 * Prism module for the configuration screens: RegisterTypes registers seven views for navigation
 * so that region navigation can resolve each one by its type name. The constructor keeps the
 * injected region manager, and OnInitialized does nothing.
 */
using JalraTor.Modules.Configuration.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace JalraTor.Modules.Configuration
{
    public class ConfigurationModule : IModule
    {
        private readonly IRegionManager regionManager;

        public ConfigurationModule(IRegionManager regionManager) { this.regionManager = regionManager; }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The Views prefix is required because a bare Configuration here would resolve to the
            // enclosing namespace rather than to the view type.
            containerRegistry.RegisterForNavigation<Views.Configuration>();
            containerRegistry.RegisterForNavigation<Estado>();
            containerRegistry.RegisterForNavigation<IUEstado>();
            containerRegistry.RegisterForNavigation<Ciudades>();
            containerRegistry.RegisterForNavigation<IUCiudad>();
            containerRegistry.RegisterForNavigation<Escuelas>();
            containerRegistry.RegisterForNavigation<IUEscuela>();
        }
    }
}
