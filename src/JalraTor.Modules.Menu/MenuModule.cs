/*
 * Registers the three menu views for navigation and fills the menu region with the main menu.
 * Prism calls RegisterTypes before OnInitialized, so the views are registered before the region is
 * filled.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

using JalraTor.Core;
using JalraTor.Modules.Menu.Views;

namespace JalraTor.Modules.Menu
{
    public class MenuModule : IModule
    {
        private readonly IRegionManager regionManager;
        public MenuModule(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            this.regionManager.RegisterViewWithRegion("MenuRegion", ViewNames.MainMenuView);
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // With no name given, each view's type name becomes its navigation key. The ViewNames
            // constants must match these keys for RequestNavigate to resolve them.
            containerRegistry.RegisterForNavigation<MainMenu>();
            containerRegistry.RegisterForNavigation<ConfigurationMenu>();
            containerRegistry.RegisterForNavigation<EscuelaMenu>();
        }
    }
}
