/*
 * Backs the screen that creates or edits one teacher. On navigation it loads the school's groups
 * and the teacher type names, then either takes the teacher passed under the "Profesor" parameter
 * or starts an empty one. The bound ProfesorOutput is the state shared by the save, photo and
 * print commands, and the type selector writes into it, so it must exist before
 * TipoProfesorSelected changes. Saving posts a new teacher when Id is 0 and puts an update
 * otherwise, then reloads the record from the server. The photo commands send a base64 image to
 * UpsertFoto and show the returned address as the new picture.
 */
using Mes.Domain.Dto.Alumnos;
using Mes.Domain.Dto.Escuelas;
using Mes.Domain.Entities;
using Mes.Domain.Entities.Enums;
using JalraTor.Core.Mvvm;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using JalraTor.Modules.Capture.Foto;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace JalraTor.Modules.Escuelas.ViewModels;

public class IUProfesorViewModel : ViewModelBase, INavigationAware
{
    private readonly IRegionManager regionManager;
    private readonly IRequestor requestor;
    private readonly DesktopSession session;
    private readonly IEventAggregator eventAggregator;

    // Visibilidad de selector "Imprimir Profesor"
    private Visibility selectImprimirVisible = Visibility.Collapsed;
    public Visibility SelectImprimirVisible
    {
        get => selectImprimirVisible;
        set => SetProperty(ref selectImprimirVisible, value);
    }

    // DTO para Profesor
    private ProfesoresOutput profesorOutput;
    public ProfesoresOutput ProfesorOutput
    {
        get => profesorOutput;
        set => SetProperty(ref profesorOutput, value);
    }

    private ObservableCollection<string> tipoProfesorNames;
    public ObservableCollection<string> TipoProfesorNames
    {
        get => tipoProfesorNames;
        set => SetProperty(ref tipoProfesorNames, value);
    }

    private string tipoProfesorSelected;
    public string TipoProfesorSelected
    {
        get => tipoProfesorSelected;
        set
        {
            SetProperty(ref tipoProfesorSelected, value);
            // A null selection is ignored. Any other name is converted with ParseTipoProfesor and
            // stored on ProfesorOutput, which must already be set, or the setter throws.
            if (value != null)
            {
                ProfesorOutput.TipoProfesor = value.ParseTipoProfesor();
            }
        }
    }

    private ImageSource fotoProfesor;
    public ImageSource FotoProfesor
    {
        get => fotoProfesor;
        set => SetProperty(ref fotoProfesor, value);
    }

    // Lista de grupos para el selector
    private List<GruposOutputDto> grupos;
    public List<GruposOutputDto> Grupos
    {
        get => grupos;
        set => SetProperty(ref grupos, value);
    }

    // Grupo seleccionado
    private GruposOutputDto selectedGrupo;
    public GruposOutputDto SelectedGrupo
    {
        get => selectedGrupo;
        set => SetProperty(ref selectedGrupo, value);
    }

    public IUProfesorViewModel(
        IRequestor requestor,
        IRegionManager regionManager,
        DesktopSession session,
        IEventAggregator eventAggregator)
    {
        this.requestor = requestor;
        this.regionManager = regionManager;
        this.session = session;
        this.eventAggregator = eventAggregator;

        // This view model is created after login published SetPermissionEvent, so the session's
        // permissions are applied once here; a later event applies again.
        HandleSetPermission(session.Permisos);
        eventAggregator.GetEvent<SetPermissionEvent>().Subscribe(HandleSetPermission);
    }

    /// <summary>
    /// Shows the print selector only when the list contains Rol.Web. Any other list, including an
    /// empty one, collapses it. It runs once from the constructor and again on every
    /// SetPermissionEvent.
    /// </summary>
    private async void HandleSetPermission(List<Rol> permisos)
    {
        if (permisos.Contains(Rol.Web))
        {
            SelectImprimirVisible = Visibility.Visible;
        }
        else
        {
            SelectImprimirVisible = Visibility.Collapsed;
        }
    }

    private DelegateCommand _tomarFoto;
    public DelegateCommand TomarFoto =>
        _tomarFoto ?? (_tomarFoto = new DelegateCommand(ExecuteTomarFoto));

    async void ExecuteTomarFoto()
    {
        OSCameraFoto cameraWindow = new OSCameraFoto();
        var result = cameraWindow.ShowDialog();
        // Only a dialog result of true continues. Null or false leaves before any request is sent
        // or the progress bar is shown.
        if (!result.HasValue)
        {
            return;
        }
        else if (!result.Value)
        {
            return;
        }

        eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
        // The captured bytes are sent as base64 under the current teacher's Id, the same payload
        // shape ExecuteSubirFoto builds.
        var capturedFoto = cameraWindow.GetCapturedFoto();
        var fotoUpsert = new UpsrtFotoDto
        {
            Id = ProfesorOutput.Id,
            Base64String = Convert.ToBase64String(capturedFoto)
        };

        var newFileName = await requestor.SendRequest<string>(Method.Put, $"api/Escuelas/Profesores/UpsertFoto", fotoUpsert);

        eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);

        // A null reply counts as failure. On success the returned string is passed to new Uri, so
        // it must be an absolute address or the constructor throws.
        if (newFileName == null)
        {
            MessageBox.Show("Error subiendo la foto!");
            return;
        }

        MessageBox.Show("Foto actualizada con exito!");
        FotoProfesor = new System.Windows.Media.Imaging.BitmapImage(new Uri(newFileName));
    }

    private DelegateCommand _subirFoto;
    public DelegateCommand SubirFoto =>
        _subirFoto ?? (_subirFoto = new DelegateCommand(ExecuteSubirFoto));

    async void ExecuteSubirFoto()
    {
        // FotoUpload returns null when no image is chosen, which ends the command before the
        // progress bar is shown.
        var uploadFoto = Core.Services.Services.IOWrapper.FotoUpload();
        if (uploadFoto == null)
        {
            return;
        }

        eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
        // Tall images are scaled to 800 pixels high while keeping their aspect ratio. For example,
        // 1200x1600 gives a new width of 1200 * (800 / 1600) = 600, so the result is 600x800. An
        // image exactly 800 high is sent unchanged.
        if (uploadFoto.Height > 800)
        {
            var newWidth = uploadFoto.Width * (800d / uploadFoto.Height);
            // The using declaration disposes the original bitmap when this if block ends, after
            // ResizeImage has read it. The variable then holds the resized image.
            using var original = uploadFoto;
            uploadFoto = Core.Services.Services.MediaUtils.ResizeImage(uploadFoto, (int)newWidth, 800);
        }

        var bytesImage = Core.Services.Services.MediaUtils.BitMapToBytes(uploadFoto);
        // Whichever bitmap is current, original or resized, is disposed once its bytes have been
        // taken.
        uploadFoto.Dispose();
        var fotoUpsert = new UpsrtFotoDto
        {
            Id = profesorOutput.Id,
            Base64String = Convert.ToBase64String(bytesImage)
        };

        var newFileName = await requestor.SendRequest<string>(Method.Put, $"api/Escuelas/Profesores/UpsertFoto", fotoUpsert);

        eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);

        if (newFileName == null)
        {
            MessageBox.Show("Error subiendo la foto!");
            return;
        }

        MessageBox.Show("Foto actualizada con exito!");
        FotoProfesor = new System.Windows.Media.Imaging.BitmapImage(new Uri(newFileName));
    }

    private DelegateCommand _guardarCambios;
    public DelegateCommand GuardarCambios =>
        _guardarCambios ?? (_guardarCambios = new DelegateCommand(ExecuteGuardarCambios));

    async void ExecuteGuardarCambios()
    {
        // Nombre, Apellidos, Email and Telefono are required. The first one that is null, empty or
        // whitespace is reported and the save stops before any request.
        var campos = new Dictionary<string, string>
        {
            { "Nombre", profesorOutput.Nombre },
            { "Apellidos", profesorOutput.Apellidos },
            { "Email", profesorOutput.Email },
            { "Telefono", profesorOutput.Telefono},
        };

        foreach (var campo in campos)
        {
            if (string.IsNullOrWhiteSpace(campo.Value))
            {
                MessageBox.Show($"El campo {campo.Key} es requerido");
                return;
            }
        }

        try
        {
            // Only the names are uppercased before sending. Email and phone go as typed.
            var normalizedNombre = profesorOutput.Nombre.ToUpper();
            var normalizedApellido = profesorOutput.Apellidos.ToUpper();

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
            Profesor? profesorResult;

            // NUEVO
            if (profesorOutput.Id == 0)
            {
                // Id 0 marks a teacher that has not been stored yet. The insert records the
                // session's school and moderator as the one who added it.
                var insertProfesor = new InsertProfesorDto
                {
                    Nombre = normalizedNombre,
                    Apellidos = normalizedApellido,
                    Telefono = profesorOutput.Telefono,
                    Email = profesorOutput.Email,
                    TipoProfesor = profesorOutput.TipoProfesor,
                    GruposEscuelasId = selectedGrupo.Id,
                    EscuelasId = session.EscuelaId,
                    AgregadoPor = session.ModeradorId
                };

                profesorResult = await requestor.SendRequest<Profesor?>(Method.Post, $"api/Escuelas/Profesores", insertProfesor);
            }
            else // EDITAR
            {
                // Unlike the insert, the update also carries Estatus and records the session
                // moderator as the one who modified it.
                var updateProfesor = new UpdateProfesorDto
                {
                    Id = profesorOutput.Id,
                    Nombre = normalizedNombre,
                    Apellidos = normalizedApellido,
                    Telefono = profesorOutput.Telefono,
                    Email = profesorOutput.Email,
                    TipoProfesor = profesorOutput.TipoProfesor,
                    Estatus = profesorOutput.Estatus,
                    GruposEscuelasId = selectedGrupo.Id,
                    EscuelasId = session.EscuelaId,
                    ModificadoPor = session.ModeradorId
                };

                profesorResult = await requestor.SendRequest<Profesor?>(Method.Put, $"api/Escuelas/Profesores", updateProfesor);
            }

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);

            if (profesorResult != null)
            {
                MessageBox.Show("El profesor se guardó con éxito.");
                // After a successful save, the record is fetched again by the Id the server
                // returned. It replaces ProfesorOutput, so a new teacher gets its assigned Id and
                // later saves go through the update branch.
                var updatedProfesor = await requestor.SendRequest<ProfesoresOutput>(Method.Get, $"api/Escuelas/Profesores/{profesorResult.Id}", null);
                ProfesorOutput = updatedProfesor;
            }
            else
            {
                MessageBox.Show("El profesor no se pudo guardar.");
            }
        }
        catch (Exception ex)
        {
            // The progress bar is hidden here as well, because an exception can skip the
            // Publish(false) after the request.
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            MessageBox.Show($"Error al guardar cambios: {ex.Message}");
        }
    }

    private DelegateCommand _imprimirCredencial;
    public DelegateCommand ImprimirCredencial =>
        _imprimirCredencial ?? (_imprimirCredencial = new DelegateCommand(ExecuteImprimirCredencial));

    async void ExecuteImprimirCredencial()
    {
        var allCredenciales = await requestor.SendRequest<List<Credencial>>(Method.Get, $"api/Credenciales/{session.EscuelaId}", null);
        // Picks the first credential design named exactly "Profesores" from the school's list. A
        // null list or no match both show the not-found message.
        var profesoresCredencial = allCredenciales?.Where(x => x.Nombre == "Profesores").FirstOrDefault();
        if (profesoresCredencial == null)
        {
            MessageBox.Show("No se encontro ningun diseño de impresion para esta escuela");
            return;
        }

        // The teacher's Id is appended as the aId query value. For Id 42 this gives UrlCredencial
        // followed by ?aId=42.
        var urlPath = $"{profesoresCredencial.UrlCredencial}?aId={ProfesorOutput.Id}";

        // UseShellExecute lets the operating system open the address with its default handler
        // instead of treating it as an executable.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
        {
            FileName = urlPath,
            UseShellExecute = true
        });
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

        // Groups are loaded before anything else, because both branches below pick SelectedGrupo
        // from them.
        var fetchedGroups = await requestor.SendRequest<List<GruposOutputDto>>(
            Method.Get, $"api/Escuelas/Grupos/xEscuela/{session.EscuelaId}", null
        );
        // A null reply becomes an empty list, so the check below handles a failed request and a
        // school without groups the same way.
        Grupos = fetchedGroups != null
            ? new List<GruposOutputDto>(fetchedGroups)
            : new List<GruposOutputDto>();

        // With no groups the method stops here, before TipoProfesorNames or ProfesorOutput are set
        // for this visit.
        if (Grupos == null || Grupos.Count == 0)
        {
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            MessageBox.Show("No se encontraron grupos para la escuela. No se puede continuar.");
            return;
        }

        // The selector lists every name of the TipoProfesor enum.
        TipoProfesorNames = new ObservableCollection<string>(Enum.GetNames(typeof(TipoProfesor)));

        // The "Profesor" key is the one ProfesoresViewModel uses when editing. Adding navigates
        // without it.
        if (navigationContext.Parameters.ContainsKey("Profesor"))
        {
            Title = "Editando Profesor";
            ProfesorOutput = navigationContext.Parameters.GetValue<ProfesoresOutput>("Profesor");

            // ProfesorOutput is assigned first, because the TipoProfesorSelected setter writes the
            // parsed type back into it.
            TipoProfesorSelected = ProfesorOutput.TipoProfesor.ToString();
            // If the teacher's group is not among the loaded groups, the first group is used.
            SelectedGrupo = Grupos.FirstOrDefault(g => g.Id == ProfesorOutput.GruposEscuelas.Id) ?? Grupos.First();

            if (!string.IsNullOrWhiteSpace(ProfesorOutput.Foto))
            {
                // A stored photo value that is not a valid absolute address leaves no picture
                // instead of failing the navigation.
                try { FotoProfesor = new System.Windows.Media.Imaging.BitmapImage(new Uri(ProfesorOutput.Foto)); }
                catch (UriFormatException) { FotoProfesor = null; }
            }
        }
        else
        {
            Title = "Nuevo Profesor";
            ProfesorOutput = new ProfesoresOutput();
            SelectedGrupo = Grupos.First();
            // On an empty enum no type is selected, and the new teacher keeps the default
            // TipoProfesor.
            if (TipoProfesorNames.Count > 0)
            {
                TipoProfesorSelected = TipoProfesorNames.First();
            }
        }

        eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
    }


    /// <summary>
    /// Returning true makes Prism reuse this instance on every navigation, so OnNavigatedTo
    /// reinitialises all state each time.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Clears the picture so the next teacher opened in this reused instance does not briefly
        // show the previous photo.
        FotoProfesor = null;
    }
}
