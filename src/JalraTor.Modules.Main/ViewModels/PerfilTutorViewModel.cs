/*
 * Backs a tutor profile screen shown in a Prism region. OnNavigatedTo takes the tutor passed as
 * the "Tutor" parameter, fills the tutor-type names, selects the tutor's current type, sorts its
 * students by name and loads its photo from a URL. Edits go straight into the bound TutorOutput,
 * and SelectedTipoTutor writes the chosen type back into it, so saving sends whatever that object
 * holds. The photo commands upload a camera capture or a chosen file as Base64 and show the URL
 * the server returns. Every command reads TutorOutput, so it relies on OnNavigatedTo having set
 * the tutor first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JalraTor.Core;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using JalraTor.Core.Services.Services;
using JalraTor.Modules.Capture.Foto;
using Mes.Domain.Dto.Alumnos;
using Mes.Domain.Entities.Enums;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using RestSharp;

namespace JalraTor.Modules.Main.ViewModels
{
    public class PerfilTutorViewModel : BindableBase, INavigationAware
    {
        private readonly IRequestor _requestor;
        private readonly DesktopSession _session;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private TutorOutPut _tutorOutput;
        private ObservableCollection<AlumnosOutput> _alumnos;
        private ObservableCollection<string> _tipoTutorNames;
        private string _selectedTipoTutor;
        private ImageSource _fotoTutor;
        public TutorOutPut TutorOutput
        {
            get => _tutorOutput;
            set => SetProperty(ref _tutorOutput, value);
        }

        public ObservableCollection<AlumnosOutput> Alumnos
        {
            get => _alumnos;
            set => SetProperty(ref _alumnos, value);
        }

        public ObservableCollection<string> TipoTutorNames
        {
            get => _tipoTutorNames;
            set => SetProperty(ref _tipoTutorNames, value);
        }
        /// <summary>
        /// The setter stores the name, then parses it back into TutorOutput.TipoTutor. TutorOutput
        /// must therefore be set before a non-null value arrives. A null value is only stored, so
        /// clearing the selection leaves the tutor's type unchanged.
        /// </summary>
        public string SelectedTipoTutor
        {
            get => _selectedTipoTutor;
            set
            {
                SetProperty(ref _selectedTipoTutor, value);
                if (value != null)
                {
                    TutorOutput.TipoTutor = value.ParseTipoTutor();
                }
            }
        }
        
        public ImageSource FotoTutor
        {
            get => _fotoTutor;
            set => SetProperty(ref _fotoTutor, value);
        }

        public PerfilTutorViewModel(IRequestor requestor, DesktopSession session, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _requestor = requestor;
            _session = session;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
        }

        private DelegateCommand _guardarCambios;

        /// <summary>
        /// Created lazily on first access and then reused for the life of the view model.
        /// </summary>
        public DelegateCommand GuardarCambios => _guardarCambios ??= new DelegateCommand(ExecuteGuardarCambios);

        /// <summary>
        /// The checks run in order, and the first failure shows its message and returns before the
        /// progress bar appears. The session's ModeradorId becomes ModificadoPor, so a missing
        /// session blocks the save too.
        /// </summary>
        private async void ExecuteGuardarCambios()
        {
            if (TutorOutput == null)
            {
                MessageBox.Show("No se ha proporcionado la información del tutor.");
                return;
            }

            if (string.IsNullOrWhiteSpace(TutorOutput.Nombre))
            {
                MessageBox.Show("El campo Nombre es obligatorio.");
                return;
            }

            if (string.IsNullOrWhiteSpace(TutorOutput.Apellido))
            {
                MessageBox.Show("El campo Apellido es obligatorio.");
                return;
            }

            if (string.IsNullOrWhiteSpace(TutorOutput.Email))
            {
                MessageBox.Show("El campo Email es obligatorio.");
                return;
            }

            if (string.IsNullOrWhiteSpace(TutorOutput.Telefono))
            {
                MessageBox.Show("El campo Teléfono es obligatorio.");
                return;
            }

            if (TutorOutput.Id == 0)
            {
                MessageBox.Show("No se puede actualizar un tutor sin un ID válido.");
                return;
            }

            if (_session == null || _session.ModeradorId == 0)
            {
                MessageBox.Show("La sesión del usuario no es válida.");
                return;
            }

            // The finally block below turns the bar off again, whether the request returns or
            // throws.
            _eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

            TutorOutPut result = null;
            try
            {
                // Names are uppercased with the current culture, so "maría" becomes "MARÍA". Phone
                // and email are sent as typed.
                var tutorDto = new UpdateTutorDto
                {
                    Id = TutorOutput.Id,
                    Nombre = TutorOutput.Nombre?.ToUpper(),
                    Apellido = TutorOutput.Apellido?.ToUpper(),
                    Telefono = TutorOutput.Telefono,
                    Email = TutorOutput.Email,
                    TipoTutor = TutorOutput.TipoTutor,
                    ModificadoPor = _session.ModeradorId,
                };
                result = await _requestor.SendRequest<TutorOutPut>(Method.Put, "api/Alumnos/Tutores", tutorDto);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ocurrió un error al actualizar el tutor: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                _eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            }

            // result stays null both when the request threw and when it returned null. After an
            // exception the user therefore sees the error dialog and then this generic failure
            // message.
            if (result != null)
            {
                MessageBox.Show("El tutor se actualizó con éxito.");
                // The view is requested without navigation parameters.
                _regionManager.RequestNavigate("ContentRegion", ViewNames.PerfilAlumnoView);
            }
            else
            {
                MessageBox.Show("Error al actualizar el tutor.");
            }
        }
        
        private DelegateCommand<AlumnosOutput> _editarAlumno;
        public DelegateCommand<AlumnosOutput> EditarAlumno => _editarAlumno ??= new DelegateCommand<AlumnosOutput>(ExecuteEditarAlumno);
        
        /// <summary>
        /// The student bound to the clicked row is passed as "Alumno" for the profile view to read.
        /// </summary>
        private void ExecuteEditarAlumno(AlumnosOutput parameter)
        { 
            var navigationParameters = new NavigationParameters
            {
                { "Alumno", parameter }
            };
            _regionManager.RequestNavigate("ContentRegion", ViewNames.PerfilAlumnoView, navigationParameters);
        }
        
        private DelegateCommand _tomarFoto;
        public DelegateCommand TomarFoto => _tomarFoto ??= new DelegateCommand(ExecuteTomarFoto);

        /// <summary>
        /// ShowDialog returns a bool?. Null or false means the dialog closed without a confirmed
        /// capture, so nothing is uploaded and the progress bar is never shown.
        /// </summary>
        private async void ExecuteTomarFoto()
        {
            var cameraWindow = new OSCameraFoto();
            var result = cameraWindow.ShowDialog();

            if(result == null)
                return;
            if(!result.Value)
                return;

            _eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
            
            var photoBytes = cameraWindow.GetCapturedFoto();
            
            var fotoDto = new UpsrtFotoDto
            {
                Id = TutorOutput.Id,
                Base64String = Convert.ToBase64String(photoBytes),
            };
            // The server answers with the stored photo's URL as a string, and null is treated as a
            // failed upload.
            var fotoUrl = await _requestor.SendRequest<string>(Method.Put, "api/Alumnos/Tutores/UpsertFoto", fotoDto);
            
            _eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            
            if (fotoUrl == null)
            {
                MessageBox.Show("Error subiendo la foto!");
                return;
            }
            MessageBox.Show("Foto actualizada con exito!");
            // The view shows the photo at the returned URL, not the captured bytes.
            FotoTutor = new BitmapImage(new Uri(fotoUrl));
        }
        private DelegateCommand _subirFoto;
        public DelegateCommand SubirFoto => _subirFoto ??= new DelegateCommand(ExecuteSubirFoto);

        private async void ExecuteSubirFoto()
        {
            // A null result means no file was chosen.
            var file = IOWrapper.FotoUpload();
            if(file==null)
                return;
            
            // Tall images are scaled to a height of 800 with the aspect ratio kept. For example,
            // 1600x1200 gives a width of 1600 * 800 / 1200 = 1066.67, cast to 1066. Images 800 or
            // less high pass through unchanged.
            if(file.Height>800)
            {
                // Keeps a reference to the original bitmap so it is disposed when this block ends,
                // after file points to the resized copy.
                using var original = file;
                file = MediaUtils.ResizeImage(file, (int)(file.Width * (800.0 / file.Height)), 800);
            }
            
            var saveBytes = MediaUtils.BitMapToBytes(file);
            // Frees whichever bitmap was encoded, original or resized, once its bytes are taken.
            file.Dispose();

            var fotoDto = new UpsrtFotoDto
            {
                Id = TutorOutput.Id,
                Base64String = Convert.ToBase64String(saveBytes),
            };
            // This path does not publish the progress bar event around the request.
            var result = await _requestor.SendRequest<string>(Method.Put, "api/Alumnos/Tutores/UpsertFoto", fotoDto);
            if (result == null)
            {
                MessageBox.Show("Error subiendo la foto!");
                return;
            }
    
            MessageBox.Show("Foto actualizada con exito!");
            FotoTutor = new BitmapImage(new Uri(result));
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation to the view, so
        /// OnNavigatedTo must reload all state each time.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Rebuilt from the enum names on every arrival, before the tutor is checked.
            TipoTutorNames = new ObservableCollection<string>(Enum.GetNames(typeof(TipoTutores)));

            // With no "Tutor" key, the tutor and students from the previous visit stay bound.
            if (!navigationContext.Parameters.ContainsKey("Tutor")) return;
            TutorOutput = navigationContext.Parameters.GetValue<TutorOutPut>("Tutor");
            if (TutorOutput == null)
            {
                MessageBox.Show("No se pudo obtener la información del tutor.");
                return;
            }

            var tipoTutorName = TutorOutput.TipoTutor.ToString();
            // Falls back to the first name when the value's text is not a defined name. An
            // undefined value such as 7 gives "7". Assigning here also writes the parsed type back
            // into TutorOutput.
            SelectedTipoTutor = TipoTutorNames.Contains(tipoTutorName) ? tipoTutorName : TipoTutorNames.FirstOrDefault();
            if (TutorOutput.Alumnos == null)
            {
                // Replaces a null student list on the tutor object itself, so later code can treat
                // the list as present.
                TutorOutput.Alumnos = new List<AlumnosOutput>();
            }

            // Null entries are dropped and the rest are ordered by Nombre.
            Alumnos = new ObservableCollection<AlumnosOutput>(TutorOutput.Alumnos
                .Where(a => a != null)
                .OrderBy(a => a.Nombre)
            );

            if (!string.IsNullOrWhiteSpace(TutorOutput.Foto))
            {
                try
                {
                    // A malformed or relative string makes the Uri constructor throw
                    // UriFormatException, which clears the photo and warns the user instead of
                    // failing the navigation.
                    FotoTutor = new BitmapImage(new Uri(TutorOutput.Foto));
                }
                catch (UriFormatException)
                {
                    FotoTutor = null; 
                    MessageBox.Show("La URL de la foto del tutor no es válida.", "Foto inválida", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Only the photo is cleared on leaving. The tutor and student list stay until the next
            // navigation replaces them.
            FotoTutor = null;
        }
    }
}
