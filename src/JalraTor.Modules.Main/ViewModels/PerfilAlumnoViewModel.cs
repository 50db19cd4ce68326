/*
 * Backs the student profile screen: it loads one student with the school's groups, lets the user
 * edit and save the student's data, replace the photo, open tutor screens and print a credential.
 * OnNavigatedTo fills Grupos, SexoNames and TipoSangreNames first and then AlumnoOutput, either
 * from the navigation parameter or by fetching it again from the API. The Sexo and TipoSangre
 * selection setters write the parsed value straight back into AlumnoOutput, which
 * ExecuteGuardarCambios later sends with the selected group and date. Each server call is wrapped
 * in RequestProgressBarEvent publications of true and then false.
 */
using System.Collections.ObjectModel;
using JalraTor.Core;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using JalraTor.Core.Services.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Mes.Domain.Dto.Alumnos;
using JalraTor.Modules.Capture.Foto;
using System;
using System.Collections.Generic;
using System.Linq;
using Mes.Domain.Dto.Escuelas;
using Mes.Domain.Entities;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using Mes.Domain.Entities.Enums;
using System.Diagnostics;
using JalraTor.Modules.Main.Windows;

namespace JalraTor.Modules.Main.ViewModels
{
    public class PerfilAlumnoViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Starts collapsed and is set again by HandleSetPermission from the constructor and from
        /// each SetPermissionEvent.
        /// </summary>
        private Visibility selectImprimirVisible = Visibility.Collapsed;
        public Visibility SelectImprimirVisible
        {
            get { return selectImprimirVisible; }
            set { SetProperty(ref selectImprimirVisible, value); }
        }

        #region Services
        /// <summary>
        /// Injected through the constructor and kept for the life of the view model; requestor
        /// makes every API call and session supplies EscuelaId, ModeradorId and Permisos.
        /// </summary>
        IRequestor requestor;
        DesktopSession session;
        IRegionManager regionManager;
        IEventAggregator eventAggregator;
        #endregion

        #region Inputs
        /// <summary>
        /// Holds the birth date being edited; ExecuteGuardarCambios sends this value, not
        /// AlumnoOutput.FechaNacimiento, so edits to the date only take effect through this
        /// property.
        /// </summary>
        private DateTime? selectedDate;
        public DateTime? SelectedDate
        {
            get { return selectedDate; }
            set { SetProperty(ref selectedDate, value); }
        }
        #endregion

        #region Outputs
        /// <summary>
        /// The student being shown and edited; it persists between visits, and the parameterless
        /// branch of OnNavigatedTo uses its Id to fetch the student again.
        /// </summary>
        private AlumnosOutput alumnoOutput;
        public AlumnosOutput AlumnoOutput
        {
            get { return alumnoOutput; }
            set { SetProperty(ref alumnoOutput, value); }
        }

        private ObservableCollection<TutorOutPut> tutores;
        public ObservableCollection<TutorOutPut> Tutores
        {
            get { return tutores; }
            set { SetProperty(ref tutores, value); }
        }

        /// <summary>
        /// Filled from Enum.GetNames(typeof(TipoSangre)) in OnNavigatedTo, so each entry is an enum
        /// member name that ParseTipoSangre receives back through TipoSangreSelected.
        /// </summary>
        private ObservableCollection<string> tipoSangreNames;
        public ObservableCollection<string> TipoSangreNames
        {
            get { return tipoSangreNames; }
            set { SetProperty(ref tipoSangreNames, value); }
        }

        private string tipoSangreSelected;
        public string TipoSangreSelected
        {
            get { return tipoSangreSelected; }
            // Also writes the parsed blood type into AlumnoOutput, so AlumnoOutput must already be
            // set before this is assigned; a null value leaves the model's TipoSangre unchanged.
            set
            {
                SetProperty(ref tipoSangreSelected, value);
                if (value != null)
                {
                    AlumnoOutput.TipoSangre = value.ParseTipoSangre();
                }
            }
        }

        /// <summary>
        /// Groups of the session's school, sorted by NombreGrupo and with null entries dropped;
        /// non-empty whenever OnNavigatedTo gets past its group check.
        /// </summary>
        private List<GruposOutputDto> grupos;
        public List<GruposOutputDto> Grupos
        {
            get { return grupos; }
            set { SetProperty(ref grupos, value); }
        }

        /// <summary>
        /// The group sent as GrupoId when saving, independent of AlumnoOutput.Grupo, which is only
        /// read when the student is loaded.
        /// </summary>
        private GruposOutputDto selectedGrupo;
        public GruposOutputDto SelectedGrupo
        {
            get { return selectedGrupo; }
            set { SetProperty(ref selectedGrupo, value); }
        }

        private ObservableCollection<string> sexoNames;
        public ObservableCollection<string> SexoNames
        {
            get { return sexoNames; }
            set { SetProperty(ref sexoNames, value); }
        }

        private string sexoSelected;
        public string SexoSelected
        {
            get { return sexoSelected; }
            // Same pattern as TipoSangreSelected: a non-null name is parsed with ParseSexo into
            // AlumnoOutput.Sexo, so AlumnoOutput must not be null when this is set.
            set
            {
                SetProperty(ref sexoSelected, value);
                if (value != null)
                {
                    AlumnoOutput.Sexo = value.ParseSexo();
                }
            }
        }

        /// <summary>
        /// Set from the student's Foto URI on load and from the URI returned after a photo upload;
        /// cleared in OnNavigatedFrom.
        /// </summary>
        private ImageSource fotoAlumno;
        public ImageSource FotoAlumno
        {
            get { return fotoAlumno; }
            set { SetProperty(ref fotoAlumno, value); }
        }
        #endregion

        #region Constructor
        public PerfilAlumnoViewModel(IRequestor requestor, DesktopSession session, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.session = session;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            // This view model is created after login published SetPermissionEvent, so the session's
            // permissions are applied once here; a later event applies again.
            HandleSetPermission(session.Permisos);
            eventAggregator.GetEvent<SetPermissionEvent>().Subscribe(HandleSetPermission);
        }
        #endregion

        /// <summary>
        /// Runs from the constructor with the session's permissions and whenever SetPermissionEvent
        /// is published; only Rol.Director shows the print option.
        /// </summary>
        private async void HandleSetPermission(List<Rol> permisos)
        {
            if (permisos.Contains(Rol.Director))
            {
                SelectImprimirVisible = Visibility.Visible;
            }
            else
            {
                SelectImprimirVisible = Visibility.Collapsed;
            }
        }

        #region Commands
        private DelegateCommand _navBusqueda;
        public DelegateCommand NavBusqueda =>
            _navBusqueda ?? (_navBusqueda = new DelegateCommand(ExecuteNavBusqueda));

        /// <summary>
        /// Hands the current student to BusquedaTutorView under the key "Alumno", the same key
        /// OnNavigatedTo reads.
        /// </summary>
        void ExecuteNavBusqueda()
        {
            NavigationParameters Parameter = new NavigationParameters();
            Parameter.Add("Alumno", AlumnoOutput);
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.BusquedaTutorView, Parameter);
        }

        private DelegateCommand _guardarCambios;
        public DelegateCommand GuardarCambios =>
            _guardarCambios ?? (_guardarCambios = new DelegateCommand(ExecuteGuardarCambios));

        /// <summary>
        /// Checks run in order and the first failure shows its message and stops, so nothing is
        /// sent and the progress bar is never shown; the order is student, session user, student
        /// Id, group, school, then the two required names.
        /// </summary>
        private async void ExecuteGuardarCambios()
        {
            if (AlumnoOutput == null)
            {
                MessageBox.Show("Error interno: El alumno no está definido.");
                return;
            }

            if (session == null || session.ModeradorId == 0)
            {
                MessageBox.Show("Sesión no válida. No se puede determinar el usuario que modifica.");
                return;
            }

            if (AlumnoOutput.Id == 0)
            {
                MessageBox.Show("El alumno no es válido para actualizar.");
                return;
            }

            if (selectedGrupo == null || selectedGrupo.Id == 0)
            {
                MessageBox.Show("Debe seleccionar un grupo válido.");
                return;
            }

            if (AlumnoOutput.Escuela == null || AlumnoOutput.Escuela.Id == 0)
            {
                MessageBox.Show("No se encontró una escuela válida para el alumno.");
                return;
            }

            if (string.IsNullOrWhiteSpace(AlumnoOutput.Nombre))
            {
                MessageBox.Show("El campo 'Nombre' es obligatorio.");
                return;
            }

            if (string.IsNullOrWhiteSpace(AlumnoOutput.Apellidos))
            {
                MessageBox.Show("El campo 'Apellidos' es obligatorio.");
                return;
            }

            // Published only after validation passes; the finally block below publishes false even
            // when the request throws.
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

            AlumnosOutput result = null;
            try
            {
                // Names, allergies and observations are uppercased before sending, and Estatus is
                // set to Pendiente on every save whatever the student's current status.
                var alumnoDto = new UpdateAlumnoDto
                {
                    Id = AlumnoOutput.Id,
                    Nombre = AlumnoOutput.Nombre?.ToUpper(),
                    Apellidos = AlumnoOutput.Apellidos?.ToUpper(),
                    FechaNacimiento = selectedDate,
                    Sexo = AlumnoOutput.Sexo,
                    GrupoId = selectedGrupo.Id,
                    EscuelaId = AlumnoOutput.Escuela.Id,
                    Estatus = Mes.Domain.Entities.Enums.Estatus.Pendiente,
                    TipoSangre = AlumnoOutput.TipoSangre,
                    Alergias = AlumnoOutput.Alergias?.ToUpper(),
                    Observaciones = AlumnoOutput.Observaciones?.ToUpper(),
                    Pagado = AlumnoOutput.Pagado,
                    ModificadoPor = session.ModeradorId
                };

                result = await requestor.SendRequest<AlumnosOutput>(
                    RestSharp.Method.Put,
                    "api/Alumnos",
                    alumnoDto
                );
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al actualizar el alumno: " + ex.Message);
            }
            finally
            {
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            }

            // result stays null both when the request returns null and after an exception, so the
            // failure message is also shown after the error text in the catch block.
            if (result != null)
            {
                MessageBox.Show("El alumno se actualizó con éxito.");
            }
            else
            {
                MessageBox.Show("El alumno no se pudo actualizar.");
            }
        }

        private DelegateCommand<TutorOutPut> _editarTutor;
        public DelegateCommand<TutorOutPut> EditarTutor =>
            _editarTutor ?? (_editarTutor = new DelegateCommand<TutorOutPut>(ExecuteEditarTutor));

        /// <summary>
        /// Opens PerfilTutorView for the tutor passed in as the command parameter, under the key
        /// "Tutor".
        /// </summary>
        void ExecuteEditarTutor(TutorOutPut parameter)
        {
            NavigationParameters Parameter = new NavigationParameters();
            Parameter.Add("Tutor", parameter);
            regionManager.RequestNavigate(RegionNames.ContentRegion, ViewNames.PerfilTutorView, Parameter);
        }

        private DelegateCommand _tomarFoto;
        public DelegateCommand TomarFoto =>
            _tomarFoto ?? (_tomarFoto = new DelegateCommand(ExecuteTomarFoto));

        /// <summary>
        /// A null or false dialog result means the capture was cancelled, so nothing is uploaded.
        /// </summary>
        async void ExecuteTomarFoto()
        {
            OSCameraFoto camera = new OSCameraFoto();
            var res = camera.ShowDialog();
            if (!res.HasValue || !res.Value)
            {
                return;
            }

            var fotoBytes = camera.GetCapturedFoto();

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

            // The captured bytes go to the server as a Base64 string keyed by the student's Id;
            // the returned string is treated as the new photo's URI.
            var fotoDto = new UpsrtFotoDto { Id = AlumnoOutput.Id, Base64String = Convert.ToBase64String(fotoBytes) };
            var result = await requestor.SendRequest<string>(RestSharp.Method.Put, "api/Alumnos/UpsertFoto", fotoDto);

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);

            // A null response counts as failure and keeps the current photo; the progress bar has
            // already been hidden above.
            if (result == null)
            {
                MessageBox.Show("Error subiendo la foto!");
                return;
            }

            MessageBox.Show("Foto actualizada con exito!");

            FotoAlumno = new BitmapImage(new Uri(result));
        }

        private DelegateCommand _subirFoto;
        public DelegateCommand SubirFoto => _subirFoto ?? (_subirFoto = new DelegateCommand(ExecuteSubirFoto));

        /// <summary>
        /// Same upload flow as ExecuteTomarFoto, but the image comes from IOWrapper.FotoUpload and
        /// may be shrunk first; a null bitmap means nothing was chosen.
        /// </summary>
        async void ExecuteSubirFoto()
        {
            System.Drawing.Bitmap foto = IOWrapper.FotoUpload();

            if (foto == null)
            {
                return;
            }

            // Images taller than 800 pixels are scaled to a height of 800 with the aspect ratio
            // kept; for 900 by 1200, factor is 800/1200, about 0.667, giving a width of 600,
            // truncated by the int cast.
            if (foto.Height > 800)
            {
                var factor = 800.0 / foto.Height;
                var width = foto.Width * factor;
                // The using declaration disposes the original bitmap when this if block ends,
                // after ResizeImage has produced the new one that foto then refers to.
                using var original = foto;
                foto = MediaUtils.ResizeImage(foto, (int)width, 800);
            }

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

            var fotoBytes = MediaUtils.BitMapToBytes(foto);
            // Disposed right after its bytes are taken, whether it is the resized copy or the
            // bitmap as loaded.
            foto.Dispose();
            var fotoDto = new UpsrtFotoDto { Id = AlumnoOutput.Id, Base64String = Convert.ToBase64String(fotoBytes) };
            var result = await requestor.SendRequest<string>(RestSharp.Method.Put, "api/Alumnos/UpsertFoto", fotoDto);

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);

            if (result == null)
            {
                MessageBox.Show("Error subiendo la foto!");
                return;
            }

            MessageBox.Show("Foto actualizada con exito!");
            FotoAlumno = new BitmapImage(new Uri(result));
        }

        private DelegateCommand<TutorOutPut> _restriccionesCmd;
        public DelegateCommand<TutorOutPut> RestriccionesCmd => _restriccionesCmd ?? (_restriccionesCmd = new DelegateCommand<TutorOutPut>(ExecuteRestriccionesCmd));

        /// <summary>
        /// Opens a modal restrictions window for the pair of this student's Id and the tutor passed
        /// in; the call returns only after the window closes.
        /// </summary>
        void ExecuteRestriccionesCmd(TutorOutPut parameter)
        {
            var restriccionesWindow = new RestriccionesWindow(requestor, session, alumnoOutput.Id, parameter.Id);
            restriccionesWindow.ShowDialog();
        }

        private DelegateCommand _imprimirCredencial;
        public DelegateCommand ImprimirCredencial =>
            _imprimirCredencial ?? (_imprimirCredencial = new DelegateCommand(ExecuteImprimirCredencial));

        /// <summary>
        /// Loads the credential designs of the session's school and uses the first one named
        /// exactly "Principal"; a null list or no match shows a message and stops.
        /// </summary>
        async void ExecuteImprimirCredencial()
        {
            var credenciales = await requestor.SendRequest<List<Credencial>>(RestSharp.Method.Get, $"api/Credenciales/{session.EscuelaId}");

            var selectCred = credenciales?.Where(x => x.Nombre == "Principal").FirstOrDefault();

            if (selectCred == null)
            {
                MessageBox.Show("No se encontro ningun diseño de impresion para esta escuela");
                return;
            }

            // The student's Id is appended as the aId query value, so for student 42 the address
            // is UrlCredencial followed by ?aId=42.
            string url = $"{selectCred.UrlCredencial}?aId={alumnoOutput.Id}";
            // UseShellExecute hands the address to the system's default handler, which opens it in
            // the browser instead of treating it as an executable.
            Process.Start(new ProcessStartInfo{
                FileName = url,
                UseShellExecute = true
            });
        }
        #endregion

        #region INavigationAware implementation
        /// <summary>
        /// Loads groups before the student because the student's group is picked from Grupos; each
        /// early return publishes false first so the progress bar does not stay visible.
        /// </summary>
        async void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

            var grupos = await requestor.SendRequest<List<GruposOutputDto>>(
                RestSharp.Method.Get,
                $"api/Escuelas/Grupos/xEscuela/{session.EscuelaId}"
            );

            Grupos = grupos?
                .Where(g => g != null)
                .OrderBy(g => g?.NombreGrupo)
                .ToList() ?? new List<GruposOutputDto>();

            // With no groups the method stops before setting AlumnoOutput or the lists, so the
            // screen keeps whatever it showed before.
            if (Grupos == null || Grupos.Count == 0)
            {
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                MessageBox.Show("No se encontraron grupos para este alumno.");
                return;
            }

            // Both name lists must exist before the selections below, which look up the student's
            // current values in them.
            SexoNames = new ObservableCollection<string>(Enum.GetNames(typeof(Sexo)));

            TipoSangreNames = new ObservableCollection<string>(Enum.GetNames(typeof(TipoSangre)));

            // A student passed in by navigation is used as given; otherwise the student kept from
            // the previous visit is fetched again by Id.
            if (navigationContext.Parameters.ContainsKey("Alumno"))
            {
                var alumno = navigationContext.Parameters.GetValue<AlumnosOutput>("Alumno");
                AlumnoOutput = alumno;

                if (alumno == null)
                {
                    eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                    MessageBox.Show("No se pudo obtener la información del alumno.");
                    return;
                }

                // Seleccionar el grupo del alumno
                SelectedGrupo = Grupos.FirstOrDefault(g => g.Id == alumno.Grupo?.Id) ?? Grupos.First();

                // Seleccionar sexo y tipo sangre actuales
                var currentSexoName = alumno.Sexo.ToString();
                // Enum.ToString gives a member name, or digits for a value with no named member;
                // in that case the first name is selected and its setter overwrites
                // AlumnoOutput.Sexo with that member.
                SexoSelected = SexoNames.Contains(currentSexoName) ? currentSexoName : SexoNames.FirstOrDefault();

                var currentSangreName = alumno.TipoSangre.ToString();
                TipoSangreSelected = TipoSangreNames.Contains(currentSangreName)
                    ? currentSangreName
                    : TipoSangreNames.FirstOrDefault();

                // Fecha
                SelectedDate = alumno.FechaNacimiento;

                // An empty list is put in place of null so that Tutores can be built from it and
                // always ends up non-null.
                if (alumno.Tutores == null)
                {
                    alumno.Tutores = new List<TutorOutPut>();
                }

                // Cargar tutores
                Tutores = new ObservableCollection<TutorOutPut>(alumno.Tutores.OrderBy(t => t?.Nombre));

                // Foto
                if (!string.IsNullOrWhiteSpace(alumno.Foto))
                {
                    try
                    {
                        // A value that is not a valid URI leaves no photo instead of failing the
                        // whole load; when Foto is blank, FotoAlumno keeps the null set in
                        // OnNavigatedFrom.
                        FotoAlumno = new BitmapImage(new Uri(alumno.Foto));
                    }
                    catch (UriFormatException)
                    {
                        FotoAlumno = null;
                    }
                }
            }
            else
            {
                // Without a parameter this path depends on AlumnoOutput surviving from an earlier
                // visit, which holds because IsNavigationTarget returns true and Prism reuses this
                // instance.
                if (AlumnoOutput == null || AlumnoOutput.Id == 0)
                {
                    eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                    MessageBox.Show("No se ha definido el alumno a consultar.");
                    return;
                }

                var alumno = await requestor.SendRequest<AlumnosOutput>(
                    RestSharp.Method.Get,
                    $"api/Alumnos/{AlumnoOutput.Id}"
                );

                // Assigned before the null check, so a failed fetch also clears the student the
                // screen held.
                AlumnoOutput = alumno;

                if (AlumnoOutput == null)
                {
                    eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                    MessageBox.Show("No se pudo cargar la información del alumno.");
                    return;
                }

                // Falls back to the first group when the student's group is missing or not in this
                // school's list; First cannot throw here because Grupos was checked to be
                // non-empty.
                SelectedGrupo = Grupos.FirstOrDefault(g => g.Id == AlumnoOutput.Grupo?.Id) ?? Grupos.First();

                SexoSelected = SexoNames.Contains(AlumnoOutput.Sexo.ToString())
                    ? AlumnoOutput.Sexo.ToString()
                    : SexoNames.FirstOrDefault();

                TipoSangreSelected = TipoSangreNames.Contains(AlumnoOutput.TipoSangre.ToString())
                    ? AlumnoOutput.TipoSangre.ToString()
                    : TipoSangreNames.FirstOrDefault();

                SelectedDate = AlumnoOutput.FechaNacimiento;

                if (AlumnoOutput.Tutores == null)
                {
                    AlumnoOutput.Tutores = new List<TutorOutPut>();
                }

                Tutores = new ObservableCollection<TutorOutPut>(
                    AlumnoOutput.Tutores.OrderBy(t => t?.Nombre)
                );

                if (!string.IsNullOrWhiteSpace(AlumnoOutput.Foto))
                {
                    try
                    {
                        FotoAlumno = new BitmapImage(new Uri(AlumnoOutput.Foto));
                    }
                    catch (UriFormatException)
                    {
                        FotoAlumno = null;
                    }
                }
            }

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
        }


        /// <summary>
        /// Returning true makes Prism reuse this one instance for every navigation to the view,
        /// keeping AlumnoOutput between visits.
        /// </summary>
        bool INavigationAware.IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Clearing the photo on leave means a later student with no Foto shows no image rather
            // than the previous student's.
            FotoAlumno = null;
        }
        #endregion
    }
}
