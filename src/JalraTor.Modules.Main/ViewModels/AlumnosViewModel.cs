/*
 * Loads the students of the session's school and exposes them for binding, keeping the last loaded
 * list in a backup so that group filtering needs no new request. OnNavigatedTo and the search
 * command both fetch the whole school list through the requestor, filter and sort it locally,
 * build the group selector from the result and then replace Alumnos. Choosing a group narrows the
 * shown list from that backup. The two commands move ContentRegion to the profile view, passing
 * the chosen student, or to the creation view. Each request is wrapped by a progress-bar event
 * published true before it and false in a finally block.
 */
using Mes.Domain.Dto.Alumnos;
using JalraTor.Core.Helpers;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using RestSharp;
using System.Collections.ObjectModel;
using System.Windows;
using Method = RestSharp.Method;

namespace JalraTor.Modules.Main.ViewModels
{
    public class AlumnosViewModel : BindableBase, INavigationAware
    {
        #region Local properties
        private readonly IRequestor requestor;
        private readonly IRegionManager regionManager;
        private readonly DesktopSession session;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Filtered and sorted result of the last successful load; stays null until OnNavigatedTo
        /// or the search assigns it.
        /// </summary>
        List<AlumnosOutput> alumnosOutputBkp;
        #endregion

        #region Bindable properties
        private ObservableCollection<AlumnosOutput> alumnos;
        public ObservableCollection<AlumnosOutput> Alumnos
        {
            get => alumnos;
            set => SetProperty(ref alumnos, value);
        }

        private string? _searchText; // Campo de búsqueda
        public string SearchText // Propiedad para el campo de búsqueda
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        private ObservableCollection<HelpSelector> gruposAlumnos;
        public ObservableCollection<HelpSelector> GruposAlumnos
        {
            get => gruposAlumnos;
            set => SetProperty(ref gruposAlumnos, value);
        }

        private HelpSelector filterGrupoAlumnoSelected;
        public HelpSelector FilterGrupoAlumnoSelected
        {
            get => filterGrupoAlumnoSelected;
            set
            {
                // A null selection leaves Alumnos as it is. Each selection filters the backup list
                // rather than the current Alumnos, so picking one group after another does not
                // narrow the list cumulatively.
                if(value != null)
                {
                    // Alumnos is replaced before SetProperty runs, so the list change is notified
                    // before the selection change.
                    Alumnos = new ObservableCollection<AlumnosOutput>(alumnosOutputBkp.Where(x => x.Grupo.Id == value.Id));
                }
                SetProperty(ref filterGrupoAlumnoSelected, value);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor with params
        /// </summary>
        /// <param name="requestor">Requestor service</param>
        /// <param name="regionManager">RegionManager manages region naviagtion</param>
        /// <param name="session">Desktop session with session information</param>
        /// <param name="eventAggregator">Events manager</param>
        public AlumnosViewModel(IRequestor requestor, IRegionManager regionManager, DesktopSession session, IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.regionManager = regionManager;
            this.session = session;
            this.eventAggregator = eventAggregator;
        }
        #endregion

        #region Commands

        #region Edit Alumno
        private DelegateCommand<AlumnosOutput>? _editAlumno;
        /// <summary>
        /// Built on first access and cached in the field, so bindings always get the same command
        /// instance.
        /// </summary>
        public DelegateCommand<AlumnosOutput> EditAlumno => _editAlumno ?? (_editAlumno = new DelegateCommand<AlumnosOutput>(ExecuteEditAlumno));

        void ExecuteEditAlumno(AlumnosOutput parameter)
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            // The selected student travels to the profile view under the key "Alumno".
            navigationParameters.Add("Alumno", parameter);
            regionManager.RequestNavigate("ContentRegion", Core.ViewNames.PerfilAlumnoView, navigationParameters);
        }
        #endregion

        #region Agregar Alumno

        private DelegateCommand? _agregarAlumno;
        public DelegateCommand AgregarAlumno =>_agregarAlumno ?? (_agregarAlumno = new DelegateCommand(ExecuteAgregarAlumno));

        void ExecuteAgregarAlumno()
        {
            regionManager.RequestNavigate("ContentRegion", Core.ViewNames.IUAlumnoView);
        }

        #endregion

        #region Buscar

        private DelegateCommand? _navBusqueda;
        public DelegateCommand NavBusqueda => _navBusqueda ?? (_navBusqueda = new DelegateCommand(ExecuteNavBusqueda));

        /// <summary>
        /// Runs as async void because it backs a command. Any exception from the request or the
        /// filtering is caught below and shown in a message box.
        /// </summary>
        async void ExecuteNavBusqueda()
        {
            // Empty or whitespace-only text stops here, before any request or progress event.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                MessageBox.Show("Es necesario escribir algo para obtener una consulta");
                return;
            }

            // validar si es nulo
            if (session == null || session.EscuelaId == 0)
            {
                MessageBox.Show("Sesión no válida o no se ha seleccionado una escuela.");
                return;
            }

            // Published only after both checks pass, so the early returns never turn the bar on.
            // The finally turns it off on every later exit, including the return for a null
            // response.
            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(true);

            try
            {
                // The server returns every student of the school, and the text is matched locally.
                // Students with an empty name or surname, or with no group, are dropped first.
                // Both sides are upper-cased, so the match ignores case and succeeds if either the
                // name or the surname contains the text, e.g. "ana" matches Nombre "Mariana".
                // Results are ordered by surname, then by group name.
                var response = await requestor.SendRequest<List<AlumnosOutput>>(Method.Get, $"api/Alumnos/xEscuela/{session.EscuelaId}", null);

                // Validar si pudo completar la solicitud sin errores
                if (response == null)
                {
                    MessageBox.Show("No se pudo obtener la lista de alumnos.");
                    Alumnos = new ObservableCollection<AlumnosOutput>();
                    return;
                }

                // Apply the filter to the retrieved alumnos
                alumnosOutputBkp = response
                                      .Where(a =>
                                      !string.IsNullOrEmpty(a.Nombre) && 
                                      !string.IsNullOrEmpty(a.Apellidos) &&
                                      a.Grupo != null)
                                      .Where(a => a.Nombre.ToUpper().Contains(SearchText.ToUpper()) || a.Apellidos.ToUpper().Contains(SearchText.ToUpper()))
                                      .OrderBy(a => a.Apellidos).ThenBy(a => a.Grupo.NombreGrupo)
                                      .ToList();

                // Keeps one entry per group id, taking the name from its first student, so ids 3,
                // 5, 3 give entries 3 and 5 in that order, following the student sort.
                GruposAlumnos = new ObservableCollection<HelpSelector>(alumnosOutputBkp.Select(x => new HelpSelector { Id = x.Grupo.Id, Display = x.Grupo.NombreGrupo}).DistinctBy(x => x.Id));

                // A new collection copies the backup, so later group filters start from the full
                // search result.
                Alumnos = new ObservableCollection<AlumnosOutput>(alumnosOutputBkp);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ocurrió un error al realizar la consulta: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Only the visible list is cleared; GruposAlumnos and the backup keep their
                // earlier values.
                Alumnos = new ObservableCollection<AlumnosOutput>();
            }
            finally
            {
                eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);
            }
        }

        #endregion

        #endregion

        #region Navigation
        /// <summary>
        /// Is triggered whenever the navigation extablish an active view
        /// </summary>
        /// <param name="navigationContext">Information of the navigation</param>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Same session check as the search, made before the progress event so the bar is never
            // left on.
            if (session == null || session.EscuelaId == 0)
            {
                MessageBox.Show("Sesión no válida. No se pudo obtener el ID de la escuela.");
                return;
            }
            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(true);

            try
            {
                var response = await requestor.SendRequest<List<AlumnosOutput>>(Method.Get, $"api/Alumnos/xEscuela/{session.EscuelaId}", null);
                // Unlike the search, an empty list is treated the same as a null response, and in
                // that case the backup and groups keep their old values.
                if (response == null || response.Count == 0)
                {
                    MessageBox.Show("No se encontraron alumnos registrados para esta escuela.");
                    Alumnos = new ObservableCollection<AlumnosOutput>();
                    return;
                }
                // This filter requires a group name but not a first name, so students with an
                // empty Nombre still appear here while the search drops them.
                alumnosOutputBkp = response
                                      .Where(a => a != null 
                                      && !string.IsNullOrEmpty(a.Apellidos) 
                                      && a.Grupo != null 
                                      && !string.IsNullOrEmpty(a.Grupo.NombreGrupo))
                                      .OrderBy(a => a.Apellidos).ThenBy(a => a.Grupo.NombreGrupo)
                                      .ToList();
                GruposAlumnos = new ObservableCollection<HelpSelector>(alumnosOutputBkp.Select(x => new HelpSelector { Id = x.Grupo.Id, Display = x.Grupo.NombreGrupo}).DistinctBy(x => x.Id));


                Alumnos = new ObservableCollection<AlumnosOutput>(alumnosOutputBkp);


            }
            catch (Exception ex)
            {
                // Unlike the search, Alumnos is not cleared here, so the previously loaded list
                // stays visible.
                MessageBox.Show($"Error al obtener los alumnos: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);
            }


        }

        /// <summary>
        /// Indicates whether the current region can be navigated to the new request
        /// </summary>
        /// <param name="navigationContext">Information of the navigation</param>
        /// <returns>Value that indicates that a navigation can continue</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance, so each navigation back runs
            // OnNavigatedTo again and reloads the list.
            return true;
        }

        /// <summary>
        /// Is trigger when a navigation leaves the current view
        /// </summary>
        /// <param name="navigationContext">Information of the navigation</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }


        /// <summary>
        /// Applies the same case-insensitive name-or-surname test as the search and expects Nombre,
        /// Apellidos and SearchText to be non-null.
        /// </summary>
        private bool AlumnoSearch(AlumnosOutput a)
        {
            return a.Nombre.ToUpper().Contains(SearchText.ToUpper()) || a.Apellidos.ToUpper().Contains(SearchText.ToUpper());
        }
        #endregion
    }
}
