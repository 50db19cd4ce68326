/*
 * Backs the configuration submenu. Each command swaps the view in the content region, and the
 * return command also puts the main menu back in the menu region. Each command is built on first
 * access and cached in its field, so every binding reuses one instance. The view model keeps no
 * state beyond the injected region manager.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

using JalraTor.Core;

namespace JalraTor.Modules.Menu.ViewModels
{
    public class ConfigurationMenuViewModel : BindableBase
    {
        private readonly IRegionManager regionManager;

        public ConfigurationMenuViewModel(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        private DelegateCommand _navRegresar;
        public DelegateCommand NavRegresar =>
            _navRegresar ?? (_navRegresar = new DelegateCommand(ExecuteNavRegresar));

        /// <summary>
        /// Both regions are navigated. Changing only the content would leave this configuration
        /// submenu showing in the menu region.
        /// </summary>
        void ExecuteNavRegresar()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.HomeView);
            regionManager.RequestNavigate(RegionNames.MenuRegion, ViewNames.MainMenuView);
        }

        private DelegateCommand _navEstado;
        public DelegateCommand NavEstado =>
            _navEstado ?? (_navEstado = new DelegateCommand(ExecuteNavEstado));

        /// <summary>
        /// Only the content region changes, so this submenu stays in place while the user moves
        /// between its entries.
        /// </summary>
        void ExecuteNavEstado()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.EstadoView);
        }

        private DelegateCommand _navCiudad;
        public DelegateCommand NavCiudad =>
            _navCiudad ?? (_navCiudad = new DelegateCommand(ExecuteNavCiudad));

        void ExecuteNavCiudad()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.CiudadesView);
        }

        private DelegateCommand _navEscuelas;
        public DelegateCommand NavEscuelas =>
            _navEscuelas ?? (_navEscuelas = new DelegateCommand(ExecuteNavEscuelas));

        void ExecuteNavEscuelas()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.EscuelasView);
        }
    }
}
