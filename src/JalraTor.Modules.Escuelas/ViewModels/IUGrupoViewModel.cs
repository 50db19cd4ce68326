/*
 * Edit form for a single group. On navigation it takes the DTO passed under "Grupo" or starts a
 * blank one. The save command validates the DTO, normalizes its text fields, and sends a POST to
 * create or a PUT to update, depending on whether Id is 0. School and author ids come from the
 * session, not from the form. After any completed request it shows the outcome and navigates back
 * to the group list in ContentRegion. An exception keeps the form open.
 */
using System;
using System.Windows;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Mes.Domain.Dto.Escuelas;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using JalraTor.Modules.Escuelas.Views;
using JalraTor.Core.Mvvm;
namespace JalraTor.Modules.Escuelas.ViewModels;

public class IUGrupoViewModel : ViewModelBase, INavigationAware
{
    private readonly IRequestor requestor;
    private readonly DesktopSession session;
    private readonly IEventAggregator eventAggregator;
    private readonly IRegionManager regionManager;

    private GruposOutputDto grupoOutput;
    /// <summary>
    /// The form binds to this object, and ExecuteGuardarCambios reads the same field, so the values
    /// typed into the form are what gets saved.
    /// </summary>
    public GruposOutputDto GrupoOutput
    {
        get { return grupoOutput; }
        set { SetProperty(ref grupoOutput, value); }
    }

    public IUGrupoViewModel(IRegionManager regionManager, IRequestor requestor, DesktopSession session, IEventAggregator eventAggregator)
    {
        this.regionManager = regionManager;
        this.requestor = requestor;
        this.session = session;
        this.eventAggregator = eventAggregator;
    }

    private DelegateCommand _guardarCambios;
    public DelegateCommand GuardarCambios => _guardarCambios ??= new DelegateCommand(ExecuteGuardarCambios);

    /// <summary>
    /// Checks run in order: a missing DTO, then a blank name or shift, then a session lacking a
    /// school or moderator. Each failed check stops before the progress bar is shown.
    /// </summary>
    private async void ExecuteGuardarCambios()
    {
        try
        {
            if (grupoOutput == null)
            {
                MessageBox.Show("No se ha proporcionado información del grupo.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (string.IsNullOrWhiteSpace(grupoOutput.NombreGrupo) || string.IsNullOrWhiteSpace(grupoOutput.Turno))
            {
                MessageBox.Show("Es necesario escribir datos en ambos campos: Nombre del Grupo y Turno.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Verifica que la sesión esté activa y tenga datos válidos
            if (session == null || session.EscuelaId == 0 || session.ModeradorId == 0)
            {
                MessageBox.Show("La sesión no es válida. Verifique que haya iniciado sesión correctamente.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(true);

            // The text is trimmed and upper-cased, e.g. " 3a " becomes "3A". Nivel is optional and
            // stays null when absent. EscuelaId comes from the session, so both branches save the
            // group under the logged-in school.
            var normalized = new { NombreGrupo = grupoOutput.NombreGrupo.ToUpper().Trim(), Turno = grupoOutput.Turno.ToUpper().Trim(), Nivel = grupoOutput.Nivel?.ToUpper().Trim(), EscuelaId = session.EscuelaId };

            GruposOutputDto? result;

            // Id 0 marks a group not yet stored, as with the blank DTO created in OnNavigatedTo.
            // Any other Id updates that record.
            if (grupoOutput.Id == 0)
            {
                // Nuevo grupo
                var newData = new InsertGrupoEscuela()
                {
                    NombreGrupo = normalized.NombreGrupo.ToUpper(),
                    Turno = normalized.Turno.ToUpper(),
                    Nivel = normalized.Nivel?.ToUpper(),
                    EscuelaId = normalized.EscuelaId,
                    AgregadoPor = session.ModeradorId
                };

                result = await requestor.SendRequest<GruposOutputDto>(RestSharp.Method.Post, "api/Escuelas/Grupos", newData);
            }
            else
            {
                // Actualiza grupo existente
                var updateData = new UpdateGruposDto()
                {
                    Id = grupoOutput.Id,
                    NombreGrupo = normalized.NombreGrupo.ToUpper(),
                    Turno = normalized.Turno.ToUpper(),
                    Nivel = normalized.Nivel?.ToUpper(),
                    EscuelaId = normalized.EscuelaId,
                    ModificadoPor = session.ModeradorId
                };

                result = await requestor.SendRequest<GruposOutputDto>(RestSharp.Method.Put, "api/Escuelas/Grupos", updateData);
            }
            // The bar is hidden here on the normal path and again in catch, since there is no
            // finally block.
            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);

            // A null result counts as failure. Either way the view then returns to the group list.
            if (result is not null)
                MessageBox.Show("El grupo se actualizó con éxito.", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
            else
                MessageBox.Show("No se pudo actualizar el grupo.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

            // Redirigir
            regionManager?.RequestNavigate("ContentRegion", Core.ViewNames.GruposView);
        }
        catch (Exception ex)
        {
            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);

            MessageBox.Show($"Error al guardar cambios: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Three cases end in a blank "Nuevo Grupo" form: no parameters, no "Grupo" key (the
    /// AgregarGrupo path), or a null value under that key. Only a non-null DTO gives edit mode.
    /// </summary>
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        try
        {
            if (navigationContext?.Parameters == null)
            {
                MessageBox.Show("No se recibieron parámetros de navegación.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Title = "Nuevo Grupo";
                GrupoOutput = new GruposOutputDto();
                return;
            }

            if (navigationContext.Parameters.ContainsKey("Grupo"))
            {
                var grupo = navigationContext.Parameters.GetValue<GruposOutputDto>("Grupo");

                if (grupo != null)
                {
                    Title = "Editando Grupo";
                    GrupoOutput = grupo;
                }
                else
                {
                    MessageBox.Show("No se pudo obtener la información del grupo.", "Advertencia", MessageBoxButton.OK, MessageBoxImage.Warning);
                    Title = "Nuevo Grupo";
                    GrupoOutput = new GruposOutputDto();
                }
            }
            else
            {
                Title = "Nuevo Grupo";
                GrupoOutput = new GruposOutputDto();
            }
        }
        catch (Exception ex)
        {
            // Any exception while reading the parameters also falls back to a blank form, so
            // GrupoOutput is never left null for the save command.
            MessageBox.Show($"Ocurrió un error al cargar los datos del grupo: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            Title = "Nuevo Grupo";
            GrupoOutput = new GruposOutputDto();
        }
    }
    /// <summary>
    /// Returning true makes Prism reuse this instance, so OnNavigatedTo must reset Title and
    /// GrupoOutput on each visit, and every branch does.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
}
