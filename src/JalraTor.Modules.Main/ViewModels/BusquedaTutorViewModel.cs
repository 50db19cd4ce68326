/*
 * Drives a WPF screen that links a tutor to a student received through Prism navigation.
 * OnNavigatedTo stores the student and fills the tutor-type list, whose selection is written into
 * the current Tutor. The search command queries the server with the typed text and then shows
 * either the found tutor's panel or a registration panel with a blank tutor. The assign command
 * links the found tutor to the student, while the add command first creates a tutor from the form
 * and then links it. After a successful link, both reload the student and navigate to the profile
 * view, and each request is bracketed by progress-bar events.
 */
using JalraTor.Core;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Mes.Domain.Dto.Alumnos;
using Mes.Domain.Dto.AlumnoTutor;
using Mes.Domain.Entities;
using Mes.Domain.Entities.Enums;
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
    public class BusquedaTutorViewModel : BindableBase, INavigationAware
    {
        private readonly IRequestor requestor;
        private readonly IRegionManager regionManager;
        private readonly DesktopSession session;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Set only in OnNavigatedTo, and both the assign and add commands read its Id, so they
        /// depend on a prior navigation that carried an "Alumno" parameter.
        /// </summary>
        private AlumnosOutput parameterAlumno;

        private string _searchText;
        /// <summary>
        /// Both panels start hidden, and every search outcome shows one of them and hides the
        /// other.
        /// </summary>
        private System.Windows.Visibility contenedorVisible = Visibility.Hidden;
        private System.Windows.Visibility altaVisible = Visibility.Hidden;
        /// <summary>
        /// Starts as an empty object so the registration form has something to bind to before any
        /// search, but a failed search sets it to null.
        /// </summary>
        private TutorOutPut tutor = new TutorOutPut();

        public Visibility ContenedorVisible
        {
            get => contenedorVisible;
            set { SetProperty(ref contenedorVisible, value); }
        }

        public Visibility AltaVisible
        {
            get => altaVisible;
            set { SetProperty(ref altaVisible, value); }
        }

        public TutorOutPut Tutor
        {
            get => tutor;
            set { SetProperty(ref tutor, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        private ObservableCollection<string> tipoTutorNames;
        public ObservableCollection<string> TipoTutorNames
        {
            get => tipoTutorNames;
            set => SetProperty(ref tipoTutorNames, value);
        }

        private string selectedTipoTutor;
        public string SelectedTipoTutor
        {
            get => selectedTipoTutor;
            set
            {
                // Writes the parsed type into the current Tutor before raising the change, which
                // is how the chosen type reaches the DTOs built by the assign and add commands;
                // while Tutor is null, only the string is kept.
                if (Tutor != null)
                    Tutor.TipoTutor = value.ParseTipoTutor();
                SetProperty(ref selectedTipoTutor, value);
            }
        }

        public BusquedaTutorViewModel(
            IRequestor requestor,
            IRegionManager regionManager,
            DesktopSession session,
            IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.regionManager = regionManager;
            this.session = session;
            this.eventAggregator = eventAggregator;
        }

        private DelegateCommand _navBusqueda;
        /// <summary>
        /// Created lazily on first access and cached, so every binding gets the same command
        /// instance.
        /// </summary>
        public DelegateCommand NavBusqueda => _navBusqueda ??= new DelegateCommand(ExecuteNavBusqueda);
        private async void ExecuteNavBusqueda()
        {
            // Empty or whitespace-only text is rejected before any progress event or request is
            // sent.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                MessageBox.Show("Por favor ingrese un numero de telefono.");
                return;
            }

            // Paired with the false published in finally, so every path that turns the progress
            // indicator on also turns it off.
            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(true);
            try
            {
                // The search text is appended unencoded as the last path segment, and only the
                // first tutor in the result is used.
                var resultado = await requestor.SendRequest<List<TutorOutPut>>(
                    Method.Get,
                    "api/Alumnos/AsignarTutor/Busqueda/" + SearchText
                );

                // A match shows the found-tutor panel; a null or empty list shows the registration
                // panel with a blank tutor to fill in.
                if (resultado != null && resultado.Any())
                {
                    ContenedorVisible = Visibility.Visible;
                    AltaVisible = Visibility.Hidden;
                    Tutor = resultado.First();
                }
                else
                {
                    AltaVisible = Visibility.Visible;
                    ContenedorVisible = Visibility.Hidden;
                    Tutor = new TutorOutPut();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ocurrió un error al realizar la búsqueda: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                AltaVisible = Visibility.Visible;
                ContenedorVisible = Visibility.Hidden;
                // With Tutor null, AsignarTutor refuses to run and SelectedTipoTutor no longer
                // writes into it until a later search assigns a new object.
                Tutor = null;
            }
            finally
            {
                eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);
            }
        }

        private DelegateCommand _asignarTutor;
        public DelegateCommand AsignarTutor => _asignarTutor ??= new DelegateCommand(ExecuteAsignarTutor);
        private async void ExecuteAsignarTutor()
        {
            // Three guards require a tutor with a nonzero Id from a search, a student from
            // navigation, and a session with a moderator id, and each one returns before any
            // progress event.
            if (Tutor == null || Tutor.Id == 0)
            {
                MessageBox.Show("Tutor no válido para asignar.");
                return;
            }

            if (parameterAlumno == null || parameterAlumno.Id == 0)
            {
                MessageBox.Show("Alumno no válido para asignar.");
                return;
            }

            if (session == null || session.ModeradorId == 0)
            {
                MessageBox.Show("Sesión no válida.");
                return;
            }

            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(true);
            try
            {
                // TipoTutor is whatever the SelectedTipoTutor setter last wrote into Tutor.
                var asignarDto = new RegistrarAlumnoTutorDto
                {
                    TutorId = Tutor.Id,
                    AlumnoId = parameterAlumno.Id,
                    TipoTutor = Tutor.TipoTutor,
                    AgregadoPor = session.ModeradorId
                };

                var insertado = await requestor.SendRequest<RegistrarAlumnoTutorDto>(
                    Method.Post,
                    $"api/Alumnos/AsignarTutor",
                    asignarDto
                );

                // Any non-null response counts as success, and the student is fetched again so the
                // profile view shows the new link.
                if (insertado != null)
                {
                    var alumnoActualizado = await requestor.SendRequest<AlumnosOutput>(
                        Method.Get,
                        $"api/Alumnos/{parameterAlumno.Id}"
                    );

                    var navParams = new NavigationParameters
        {
            { "Alumno", alumnoActualizado }
        };

                    MessageBox.Show("El tutor se asignó con éxito");
                    // MessageBox.Show blocks, so navigation only starts after the user closes the
                    // success message.
                    regionManager.RequestNavigate("ContentRegion", ViewNames.PerfilAlumnoView, navParams);
                }
                else
                {
                    MessageBox.Show("No se pudo asignar el tutor");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ocurrió un error al asignar el tutor: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);
            }
        }

        private DelegateCommand _agregarTutor;
        public DelegateCommand AgregarTutor => _agregarTutor ??= new DelegateCommand(ExecuteAgregarTutor);
        /// <summary>
        /// Unlike AsignarTutor, this method runs no guards and sends the form fields bound to Tutor
        /// as a new tutor.
        /// </summary>
        private async void ExecuteAgregarTutor()
        {
            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(true);
            try
            {
                var nuevoTutor = new InsertTutoresDto
                {
                    Nombre = Tutor.Nombre,
                    Apellido = Tutor.Apellido,
                    Telefono = Tutor.Telefono,
                    Email = Tutor.Email,
                    TipoTutores = Tutor.TipoTutor,
                    AgregadoPor = session.ModeradorId
                };

                var tutorInsertado = await requestor.SendRequest<TutorOutPut>(
                    Method.Post,
                    "api/Alumnos/Tutores",
                    nuevoTutor
                );

                // A missing response or an Id of 0 means the tutor was not created, so the method
                // returns before linking, and finally still clears the progress indicator.
                if (tutorInsertado == null || tutorInsertado.Id == 0)
                {
                    MessageBox.Show("No se pudo registrar el tutor.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The link uses the Id the server assigned to the new tutor, not Tutor.Id, which
                // is 0 for a blank form.
                var asignarDto = new RegistrarAlumnoTutorDto
                {
                    AlumnoId = parameterAlumno.Id,
                    TutorId = tutorInsertado.Id,
                    TipoTutor = Tutor.TipoTutor,
                    AgregadoPor = session.ModeradorId
                };

                var insertado = await requestor.SendRequest<RegistrarAlumnoTutorDto>(
                    Method.Post,
                    "api/Alumnos/AsignarTutor",
                    asignarDto
                );

                // At this point the new tutor already exists on the server, and nothing here
                // removes it when linking fails.
                if (insertado == null)
                {
                    MessageBox.Show("No se pudo asignar el tutor al alumno.");
                    return;
                }

                var alumnoActualizado = await requestor.SendRequest<AlumnosOutput>(
                    Method.Get,
                    $"api/Alumnos/{parameterAlumno.Id}"
                );

                var navParams = new NavigationParameters
                {
                    { "Alumno", alumnoActualizado }
                };

                MessageBox.Show("El tutor se asignó con éxito");
                regionManager.RequestNavigate("ContentRegion", ViewNames.PerfilAlumnoView, navParams);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ocurrió un error al agregar el tutor: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);
            }
        }

        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            // Panels are reset on every arrival because IsNavigationTarget returns true, so a
            // reused instance would otherwise keep the previous search's panels.
            ContenedorVisible = Visibility.Hidden;
            AltaVisible = Visibility.Hidden;

            // A missing parameter returns before the type list is filled, leaving TipoTutorNames
            // as it was (null on the first arrival).
            if (!navigationContext.Parameters.ContainsKey("Alumno"))
            {
                MessageBox.Show("No se proporcionó el alumno a asignar.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            parameterAlumno = navigationContext.Parameters.GetValue<AlumnosOutput>("Alumno");

            if (parameterAlumno == null)
            {
                MessageBox.Show("El parámetro del alumno es nulo.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Enum.GetNames lists the TipoTutores members ordered by their underlying values, and
            // the first one becomes the default selection below.
            var names = Enum.GetNames(typeof(TipoTutores)).ToList();


            if (names.Count == 0)
            {
                MessageBox.Show("No se pudo cargar el listado de tipos de tutor. Verifica que el enum esté correctamente definido.",
                                "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            TipoTutorNames = new ObservableCollection<string>(names);

            // Assigning through the property runs the SelectedTipoTutor setter, which also stores
            // the parsed type in the current Tutor.
            if (TipoTutorNames != null && TipoTutorNames.Count > 0)
                SelectedTipoTutor = TipoTutorNames.First();
        }

        bool INavigationAware.IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for every navigation to the view
            // instead of creating a new one.
            return true;
        }

        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {

        }


    }
}
