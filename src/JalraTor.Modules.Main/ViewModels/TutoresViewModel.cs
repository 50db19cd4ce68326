using JalraTor.Core;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Mes.Domain;
using Mes.Domain.Dto.Alumnos;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace JalraTor.Modules.Main.ViewModels
{
    /// <summary>
    /// Lists the current school's guardians, lets staff search them and opens a guardian's profile.
    /// The full list is loaded each time this view is navigated to.
    /// </summary>
    public class TutoresViewModel : BindableBase, INavigationAware
    {
        #region Campos privados

        private readonly IRequestor requestor;
        private readonly IRegionManager regionManager;
        private readonly DesktopSession session;
        private readonly IEventAggregator eventAggregator;
        private ObservableCollection<TutorOutPut> tutores;
        private string _searchText;

        #endregion Campos privados

        #region Propiedades con notificación (INPC)

        /// <summary>
        /// Colección para mostrar en el DataGrid.
        /// </summary>
        public ObservableCollection<TutorOutPut> Tutores
        {
            get => tutores;
            // Setting a new collection, rather than changing the current one, raises a single
            // change notification and the grid rebinds to the new list.
            set => SetProperty(ref tutores, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        #endregion Propiedades con notificación (INPC)

        #region Constructor

        /// <summary>
        /// Constructor principal del ViewModel.
        /// </summary>
        /// <param name="requestor">Servicio para ejecutar peticiones HTTP.</param>
        /// <param name="regionManager">Administrador de regiones de Prism.</param>
        /// <param name="session">Sesión del escritorio mes.</param>
        /// <param name="eventAggregator">Manejador de eventos del Prism.</param>
        public TutoresViewModel(IRequestor requestor, IRegionManager regionManager, DesktopSession session, IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.regionManager = regionManager;
            this.session = session;
            this.eventAggregator = eventAggregator;
        }

        #endregion Constructor

        #region Propiedades para ejecución de comandos

        private DelegateCommand<TutorOutPut> _editTutor;

        /// <summary>
        /// Built on first use and then reused, so the view always binds to the same command
        /// instance.
        /// </summary>
        public DelegateCommand<TutorOutPut> EditTutor =>
            _editTutor ?? (_editTutor = new DelegateCommand<TutorOutPut>(ExecuteEditTutor));

        /// <summary>
        /// Passes the selected guardian to the profile view under the key "Tutor", so the profile
        /// view has to read that same key.
        /// </summary>
        private void ExecuteEditTutor(TutorOutPut parameter)
        {
            var navParameter = new NavigationParameters()
            {
                { "Tutor", parameter }
            };
            // Replaces the content of "ContentRegion" with the profile view, so the list is
            // navigated away from.
            regionManager.RequestNavigate("ContentRegion", ViewNames.PerfilTutorView, navParameter);
        }

        private DelegateCommand _navBusqueda;

        /// <summary>
        /// Comando que se dispara para buscar y filtrar la lista, asignando una nueva
        /// colección (ObservableCollection) para que el DataGrid se refresque.
        /// </summary>
        public DelegateCommand NavBusqueda =>
            _navBusqueda ?? (_navBusqueda = new DelegateCommand(ExecuteNavBusqueda));

        /// <summary>
        /// Filtra en memoria la lista de tutores de la escuela y
        /// asigna el resultado a la colección "Tutores".
        /// </summary>
        private async void ExecuteNavBusqueda()
        {
            // Validar texto de búsqueda
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                MessageBox.Show("Debe ingresar un texto para buscar.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Validar que tengamos datos de sesión (EscuelaId, etc.)
            if (session == null || session.EscuelaId == 0)
            {
                MessageBox.Show("Sesión inválida o no se ha seleccionado una escuela.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Mostrar barra de progreso
            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(true);

            // The search refetches every guardian of the school on each run and filters on the
            // client, so each search sees the server's current data at the cost of a full
            // download.
            try
            {
                // 1. Consultar el servidor con el endpoint que devuelve TODOS los tutores de la escuela.
                var response = await requestor.SendRequest<List<TutorOutPut>>(
                    Method.Get,
                    $"api/Alumnos/Tutores/xEscuela/{session.EscuelaId}"
                );

                // 2. Si el servidor retorna null, lo manejamos para no romper:
                if (response == null)
                {
                    // A null reply is treated as a school with no guardians, so the search ends
                    // with an empty grid and no error.
                    response = new List<TutorOutPut>();
                }

                // 3. Filtramos en memoria
                var searchUpper = SearchText.ToUpper();
                // Keeps a guardian when either name contains the search text, compared in upper
                // case so the match ignores case; "ana" matches "Mariana" or "ANAYA". A guardian
                // whose first and last names are both null or empty never matches.
                var filtered = response
                    .Where(t =>
                        (!string.IsNullOrEmpty(t.Nombre) && t.Nombre.ToUpper().Contains(searchUpper))
                        || (!string.IsNullOrEmpty(t.Apellido) && t.Apellido.ToUpper().Contains(searchUpper))
                    )
                    .OrderBy(t => t.Nombre)
                    .ToList();

                // 4. Asignamos el resultado a la colección "Tutores".
                Tutores = new ObservableCollection<TutorOutPut>(filtered);
            }
            catch (Exception ex)
            {
                // Any failure from the request or the filter clears the grid, so results from an
                // earlier search don't stay visible under the error message.
                MessageBox.Show($"Ocurrió un error al buscar tutores: {ex.Message}",
                                "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                // Dejamos la lista vacía
                Tutores = new ObservableCollection<TutorOutPut>();
            }
            finally
            {
                // Ocultar barra de progreso
                eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);
            }
        }

        #endregion Propiedades para ejecución de comandos

        #region Implementación de Region

        /// <summary>
        /// Se dispara cuando la región a la que pertenece el ViewModel navega a esta vista.
        /// </summary>
        /// <param name="navigationContext">Parámetros asociados a la navegación.</param>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Unlike the search, this load has no try/finally, so if the request throws, the
            // progress bar stays shown and the grid is not updated. It also runs on every
            // navigation to this view, since IsNavigationTarget always returns true.
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

            // Obtenemos de la API la lista de tutores
            var response = await requestor.SendRequest<List<TutorOutPut>>(Method.Get, $"api/Alumnos/Tutores/xEscuela/{session.EscuelaId}");
            // Sorts by first name only, so guardians with the same first name keep the order the
            // server sent them in. Null names sort before all others.
            response = (response ?? new List<TutorOutPut>()).OrderBy(t => t.Nombre).ToList();

            // Asignamos a la propiedad Binding
            Tutores = new ObservableCollection<TutorOutPut>(response);

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
        }

        /// <summary>
        /// Indica si se puede volver a navegar a esta vista desde una existente.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        /// <summary>
        /// Se dispara cuando la región de este ViewModel navega a otra vista.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        #endregion Implementación de Region
    }
}
