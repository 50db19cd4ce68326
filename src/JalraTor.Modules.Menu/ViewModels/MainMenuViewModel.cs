/*
 * Drives the main menu from the role list carried by SetPermissionEvent. When the list contains
 * Administrador, the handler loads schools from api/Escuelas while a progress bar is shown. It
 * then reselects the school whose Id matches the shared DesktopSession and reveals the school
 * selector and configuration entry. Any other role list hides both. Choosing a school in
 * SelectedEscuela writes its Id back into the session. The Configuration and Escuela commands swap
 * both regions into their submenus, and the remaining commands change only the content.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using JalraTor.Core;
using Mes.Domain.Dto.Escuelas;
using JalraTor.Core.Services.Interfaces;
using JalraTor.Core.Objects;
using RestSharp;
using System.Collections.Generic;
using Mes.Domain.Entities.Enums;

namespace JalraTor.Modules.Menu.ViewModels
{
    public class MainMenuViewModel : BindableBase
    {
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IRequestor requestor;
        private readonly DesktopSession session;
        /// <summary>
        /// Both options start collapsed, so they stay hidden until an admin role list arrives.
        /// </summary>
        private Visibility configuracionOptionVisible = Visibility.Collapsed;
        private Visibility selectEscuelaVisible = Visibility.Collapsed;
        /// <summary>
        /// The handler refills this instance in place rather than replacing it, so bindings keep
        /// the same collection.
        /// </summary>
        private ObservableCollection<EscuelasOutPut> escuelas = new ObservableCollection<EscuelasOutPut>();
        private EscuelasOutPut selectedEscuela;

        public Visibility ConfiguracionOptionVisible
        {
            get { return configuracionOptionVisible; }
            set { SetProperty(ref configuracionOptionVisible, value); }
        }
        public Visibility SelectEscuelaVisible
        {
            get { return selectEscuelaVisible; }
            set { SetProperty(ref selectEscuelaVisible, value); }
        }
        public ObservableCollection<EscuelasOutPut> Escuelas
        {
            get { return escuelas; }
            set { SetProperty(ref escuelas, value); }
        }
        public EscuelasOutPut SelectedEscuela
        {
            get { return selectedEscuela; }
            set 
            {
                // Runs before SetProperty, so the session school changes even when the same item
                // is selected again. A null value clears the selection and keeps the session school.
                if (value != null)
                    session.EscuelaId = value.Id;
                SetProperty(ref selectedEscuela, value); 
            }
        }

        public MainMenuViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IRequestor requestor, DesktopSession session)
        {
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.requestor = requestor;
            this.session = session;
            // Prism events are not replayed, so a publication made before this view model exists
            // leaves the menu in its collapsed state.
            this.eventAggregator.GetEvent<SetPermissionEvent>().Subscribe(HandleSetPermission);
        }

        /// <summary>
        /// permisos must not be null, because Contains is called on it directly.
        /// </summary>
        private async void HandleSetPermission(List<Rol> permisos)
        {
            if (permisos.Contains(Rol.Administrador))
            {
                // The progress bar is turned off only after the await resumes, so it stays visible
                // for the whole request.
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
                List<EscuelasOutPut> auxEscuelas = await this.requestor.SendRequest<List<EscuelasOutPut>>(method: Method.Get, url: "api/Escuelas");
                escuelas.Clear();
                // A null response is treated as an empty list, leaving the collection empty rather
                // than holding stale schools.
                escuelas.AddRange(auxEscuelas ?? new List<EscuelasOutPut>());
                // Nothing is selected when no loaded school has the session's EscuelaId, including
                // when the list comes back empty or the request fails.
                SelectedEscuela = escuelas.FirstOrDefault(x => x.Id == session.EscuelaId);
                SelectEscuelaVisible = Visibility.Visible;
                ConfiguracionOptionVisible = Visibility.Visible;
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            }
            else
            {
                // The collection and selection are not cleared here, so items from an earlier
                // admin event remain behind the hidden selector.
                SelectEscuelaVisible = Visibility.Collapsed;
                ConfiguracionOptionVisible = Visibility.Collapsed;
            }
        }

        private DelegateCommand _navAlumnos;
        public DelegateCommand NavAlumnos =>
            _navAlumnos ?? (_navAlumnos = new DelegateCommand(ExecuteNavAlumnos));

        void ExecuteNavAlumnos()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.AlumnosView);
        }

        private DelegateCommand _navAgregarAlumno;
        public DelegateCommand NavAgregarAlumno =>
            _navAgregarAlumno ?? (_navAgregarAlumno = new DelegateCommand(ExecuteNavAgregarAlumno));

        void ExecuteNavAgregarAlumno()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.IUAlumnoView);
        }

        private DelegateCommand _navTutores;
        public DelegateCommand NavTutores =>
            _navTutores ?? (_navTutores = new DelegateCommand(ExecuteNavTutores));

        void ExecuteNavTutores()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.TutoresView);
        }

        private DelegateCommand _navNotificaciones;
        public DelegateCommand NavNotificaciones =>
            _navNotificaciones ?? (_navNotificaciones = new DelegateCommand(ExecuteNavNotificaciones));

        void ExecuteNavNotificaciones()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.NotificacionesView);
        }

        private DelegateCommand _navConfiguracion;
        public DelegateCommand NavConfiguracion =>
            _navConfiguracion ?? (_navConfiguracion = new DelegateCommand(ExecuteNavConfiguracion));

        void ExecuteNavConfiguracion()
        {
            // Content and menu regions are switched together. ConfigurationMenu's return command
            // navigates both back.
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.ConfiguracionView);
            regionManager.RequestNavigate(RegionNames.MenuRegion, ViewNames.ConfigurationMenuView);
        }

        private DelegateCommand _navEscuela;
        public DelegateCommand NavEscuela =>
            _navEscuela ?? (_navEscuela = new DelegateCommand(ExecuteNavEscuela));

        void ExecuteNavEscuela()
        {
            // Pairs the school content with EscuelaMenu, whose return command restores the main
            // menu.
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.EscuelaView);
            regionManager.RequestNavigate(RegionNames.MenuRegion, ViewNames.EscuelaMenuView);
        }

        private DelegateCommand _navReportes;
        public DelegateCommand NavReportes =>
            _navReportes ?? (_navReportes = new DelegateCommand(ExecuteNavReportes));

        void ExecuteNavReportes()
        {
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.ReportesView);
        }
    }
}
