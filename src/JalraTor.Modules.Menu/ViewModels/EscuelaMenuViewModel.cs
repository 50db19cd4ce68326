/*
 * Backs the school submenu, whose commands show school-related views in the content region while
 * the submenu stays in the menu region. The return command restores the home content and the main
 * menu. Commands are created lazily and cached in their fields, so repeated binding reads get the
 * same instance. No state is kept besides the injected region manager.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

using JalraTor.Core;

namespace JalraTor.Modules.Menu.ViewModels
{
    public class EscuelaMenuViewModel : BindableBase
    {
        private readonly IRegionManager regionManager;

        public EscuelaMenuViewModel(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        private DelegateCommand _navRegresar;
        public DelegateCommand NavRegresar =>
            _navRegresar ?? (_navRegresar = new DelegateCommand(ExecuteNavRegresar));

        /// <summary>
        /// Navigating both regions is what leaves this submenu. Without the second call the school
        /// menu would stay next to the home view.
        /// </summary>
        void ExecuteNavRegresar()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.HomeView);
            regionManager.RequestNavigate(RegionNames.MenuRegion, ViewNames.MainMenuView);
        }

        private DelegateCommand _navModeradores;
        public DelegateCommand NavModeradores =>
            _navModeradores ?? (_navModeradores = new DelegateCommand(ExecuteNavModeradores));

        void ExecuteNavModeradores()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.ModeradoresView);
        }

        private DelegateCommand _navProfesores;
        public DelegateCommand NavProfesores =>
            _navProfesores ?? (_navProfesores = new DelegateCommand(ExecuteNavProfesores));

        void ExecuteNavProfesores()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.ProfesoresView);
        }


        private DelegateCommand _navNuevoProfesores;
        public DelegateCommand NavNuevoProfesores =>
            _navNuevoProfesores ?? (_navNuevoProfesores = new DelegateCommand(ExecuteNavNuevoProfesores));

        /// <summary>
        /// Targets IUProfesorView rather than the list view ProfesoresView that NavProfesores
        /// opens.
        /// </summary>
        void ExecuteNavNuevoProfesores()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.IUProfesorView);
        }
        /// <summary>
        /// Like the other entries here, this changes only the content region.
        /// </summary>
        private DelegateCommand _navGrupos;
        public DelegateCommand NavGrupos =>
            _navGrupos ?? (_navGrupos = new DelegateCommand(ExecuteNavGrupos));

        void ExecuteNavGrupos()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.GruposView);
        }
    }
}
