/*
 * Runs the form for registering a new student in the session's school. Each navigation to the view
 * fetches the school's groups. With no groups it sends the user to the groups view; otherwise it
 * starts a fresh AlumnosOutput with sorted groups and default sex and blood-type choices. The two
 * string selections parse their values straight into AlumnoOutput, so that object must exist
 * before they are set. Saving validates the form, posts an InsertAlumnoDto built from the form,
 * the selected group and the session, and on success navigates to the student's profile.
 */
using JalraTor.Core;
using JalraTor.Core.Mvvm;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Mes.Domain.Dto.Alumnos;
using Mes.Domain.Dto.Escuelas;
using Mes.Domain.Entities.Enums;
using Prism.Commands;
using Prism.Events;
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
    /// Because IsNavigationTarget returns true, Prism reuses this instance, so the form state is
    /// rebuilt in OnNavigatedTo on every visit rather than in the constructor.
    /// </summary>
    public class IUAlumnoViewModel : ViewModelBase, INavigationAware
    {
        private readonly IRequestor requestor;
        private readonly DesktopSession session;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Birth date kept apart from AlumnoOutput; it reaches the server only as FechaNacimiento
        /// in the insert DTO.
        /// </summary>
        private DateTime selectedDate;
        public DateTime SelectedDate
        {
            get => selectedDate;
            set => SetProperty(ref selectedDate, value);
        }

        // Tipo Sangre
        private ObservableCollection<string> tipoSangreNames;
        public ObservableCollection<string> TipoSangreNames { 
            get => tipoSangreNames; 
            set => SetProperty(ref tipoSangreNames, value); 
        }

        private string tipoSangreSelected;
        public string TipoSangreSelected
        {
            get { return tipoSangreSelected; }
            set { 
                SetProperty(ref tipoSangreSelected, value);
                // A null selection is skipped, leaving the previously parsed blood type in
                // AlumnoOutput.
                if(value != null)AlumnoOutput.TipoSangre = TipoSangreExtensions.ParseTipoSangre(value);
            }
        }

        private AlumnosOutput alumnoOutput;
        public AlumnosOutput AlumnoOutput { 
            get => alumnoOutput;
            set => SetProperty (ref alumnoOutput, value);
        }
        /// <summary>
        /// Replaced as a whole rather than edited, because a List raises no change notifications;
        /// the setter's notification is what refreshes the bound view.
        /// </summary>
        private List<GruposOutputDto> grupos;
        public List<GruposOutputDto> Grupos    { 
            get => grupos;
            set => SetProperty(ref grupos, value);
        }
        private GruposOutputDto selectedGrupo;
        public GruposOutputDto SelectedGrupo {
            get => selectedGrupo;
            set => SetProperty(ref selectedGrupo, value);
        }

        private ObservableCollection<string> sexoNames;
        public ObservableCollection<string> SexoNames {
            get => sexoNames;
            set => SetProperty(ref sexoNames, value);
        }

        private string sexoSelected;
        public string SexoSelected
        {
            get => sexoSelected;
            set{
                SetProperty(ref sexoSelected, value);
                if(value != null)
                    AlumnoOutput.Sexo = SexoExtensions.ParseSexo(value);
            } 
        }
        /// <summary>
        /// These names are replaced by an identically built collection in OnNavigatedTo.
        /// </summary>
        public IUAlumnoViewModel(IRequestor requestor, DesktopSession session, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.session = session;
            this.regionManager = regionManager;
            this.eventAggregator= eventAggregator;
            // Sexo
            SexoNames = new ObservableCollection<string>();
            foreach (var sexo in Enum.GetNames(typeof(Sexo))) 
                SexoNames.Add(sexo);
        }
        private DelegateCommand _guardarCambios;
        public DelegateCommand GuardarCambios => _guardarCambios ??= new DelegateCommand(ExecuteGuardarCambios);
        /// <summary>
        /// The checks run in order and stop at the first failure with a message. None of them touch
        /// the progress bar, which is raised only once all of them pass.
        /// </summary>
        async void ExecuteGuardarCambios()
        {
            if (AlumnoOutput == null)
            {
                MessageBox.Show("Error interno: el objeto Alumno no está inicializado.");
                return;
            }

            if (string.IsNullOrWhiteSpace(AlumnoOutput.Nombre))
            {
                MessageBox.Show("El campo Nombre es obligatorio");
                return;
            }

            if (string.IsNullOrWhiteSpace(AlumnoOutput.Apellidos))
            {
                MessageBox.Show("El campo Apellidos es obligatorio");
                return;
            }

            // A group with Id 0 is rejected the same as no selection.
            if (selectedGrupo == null || selectedGrupo.Id == 0)
            {
                MessageBox.Show("Debe seleccionar un grupo válido.");
                return;
            }

            // From here every exit publishes false again: the else branch, the catch, and the line
            // after the try.
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

            AlumnosOutput result = null;
            try
            {
                // Id 0 marks a record not yet stored, as with the new AlumnosOutput created in
                // OnNavigatedTo.
                if (AlumnoOutput.Id == 0)
                {
                    // Free-text fields are upper-cased, and ?. keeps a null Alergias or
                    // Observaciones null instead of throwing. Group, school and author come from
                    // the selection and the session, not from AlumnoOutput.
                    InsertAlumnoDto insertAlumnoDto = new()
                    {
                        Nombre = AlumnoOutput.Nombre?.ToUpper(),
                        Apellidos = AlumnoOutput.Apellidos?.ToUpper(),
                        FechaNacimiento = SelectedDate,
                        Sexo = AlumnoOutput.Sexo,
                        GrupoId = selectedGrupo.Id,
                        EscuelaId = session.EscuelaId,
                        TipoSangre = AlumnoOutput.TipoSangre,
                        Alergias = AlumnoOutput.Alergias?.ToUpper(),
                        Observaciones = AlumnoOutput.Observaciones?.ToUpper(),
                        AgregadoPor = session.ModeradorId
                    };
                    // A null result is reported below as a failed save, apart from exceptions,
                    // which the catch handles.
                    result = await requestor.SendRequest<AlumnosOutput>(Method.Post, "api/Alumnos", insertAlumnoDto);
                    
                }
                else
                {
                    MessageBox.Show("Funcionalidad de actualización no implementada.");
                    eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                    return;
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al enviar los datos del alumno: "+ex.Message);
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                return;
            }
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            if (result != null)
            {
                MessageBox.Show("El alumno se guardó con éxito.");

                // Lógica para navegar a la pantalla de perfil del alumno, pasando al objeto alumno como parámetro
                
                var parametros = new NavigationParameters();
                // The record returned by the server, not the local AlumnoOutput, is passed under
                // the key "Alumno".
                parametros.Add("Alumno", result);

                regionManager.RequestNavigate("ContentRegion", ViewNames.PerfilAlumnoView, parametros);
            }
            else
            {
                MessageBox.Show("El alumno no se pudo guardar.");
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Resets the form on each visit. A null group response becomes an empty list, so the check
        /// below covers both cases.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
            // 1) Traer grupos de la escuela
            var gruposFromServer =
                await requestor.SendRequest<List<GruposOutputDto>>(Method.Get, $"api/Escuelas/Grupos/xEscuela/{session.EscuelaId}");

            Grupos = gruposFromServer != null
                ? new List<GruposOutputDto>(gruposFromServer)
                : new List<GruposOutputDto>();

            // 2) Si no hay grupos, mostrar mensaje y salir
            if (Grupos == null || Grupos.Count == 0)
            {
                // Without groups no student can be assigned one, so the user is sent to GruposView
                // and the rest of the setup is skipped.
                MessageBox.Show("No hay grupos registrados, por favor registre un grupo antes de agregar alumnos",
                                "No hay grupos",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                regionManager.RequestNavigate("ContentRegion", ViewNames.GruposView);
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                return; 
            }

            // 3) Enums
            SexoNames = new ObservableCollection<string>(Enum.GetNames(typeof(Sexo)));

            TipoSangreNames = new ObservableCollection<string>(Enum.GetNames(typeof(TipoSangre)));

            Title = "Agregando Alumno";
            // Must precede the SexoSelected and TipoSangreSelected assignments below, since their
            // setters write into AlumnoOutput.
            AlumnoOutput = new AlumnosOutput();

            // 4) Ordenar grupos

            Grupos = Grupos.OrderBy(g => g.NombreGrupo).ToList();

            // 5) Seleccionar por defecto
            SelectedGrupo = Grupos.FirstOrDefault();
            if (SexoNames != null && SexoNames.Count > 0)
            {
                SexoSelected = SexoNames.First();
            }

            if (TipoSangreNames != null && TipoSangreNames.Count > 0)
            {
                // NO_SABE is chosen when TipoSangre has a member with that name; otherwise the
                // first declared member is chosen.
                TipoSangreSelected = TipoSangreNames.Contains("NO_SABE")
                    ? "NO_SABE"
                    : TipoSangreNames.First();
            }
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
