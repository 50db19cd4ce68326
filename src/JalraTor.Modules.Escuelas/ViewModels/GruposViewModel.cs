/*
 * Loads the groups of the session's school from the REST API when the view is navigated to, and
 * exposes them to the list filtered and sorted by name. Two commands open the group form in
 * ContentRegion. One passes the chosen row under the key "Grupo" for editing, and the other passes
 * nothing so the form starts a new group. A progress-bar event brackets the load. Request failures
 * and empty results leave an empty collection and show a message box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Mes.Domain.Dto.Escuelas;
using JalraTor.Modules.Escuelas.Views;



namespace JalraTor.Modules.Escuelas.ViewModels;

public class GruposViewModel : BindableBase, INavigationAware
{
    private readonly IRequestor requestor;
    private readonly IRegionManager regionManager;
    private readonly DesktopSession session;
    private readonly IEventAggregator eventAggregator;

    private ObservableCollection<GruposOutputDto> grupos;
    /// <summary>
    /// Each load replaces the whole collection rather than changing it in place, so the SetProperty
    /// notification is what refreshes the bound list.
    /// </summary>
    public ObservableCollection<GruposOutputDto> Grupos
    {
        get { return grupos; }
        set { SetProperty(ref grupos, value); }
    }
    public GruposViewModel(IRequestor requestor, IRegionManager regionManager, DesktopSession session,IEventAggregator eventAggregator)
    {
        this.requestor = requestor;
        this.regionManager = regionManager;
        this.session = session;
        this.eventAggregator = eventAggregator;
    }

    private DelegateCommand<GruposOutputDto> _editGrupo;
    public DelegateCommand<GruposOutputDto> EditGrupo => _editGrupo ??= new DelegateCommand<GruposOutputDto>(ExecuteEditGrupo);

    void ExecuteEditGrupo(GruposOutputDto parameter)
    {
        NavigationParameters navigationParameters = new NavigationParameters();
        // The DTO stored under "Grupo" is what IUGrupoViewModel.OnNavigatedTo reads to put the
        // form into edit mode.
        navigationParameters.Add("Grupo", parameter);
        regionManager.RequestNavigate("ContentRegion", Core.ViewNames.IUGrupoView, navigationParameters);
    }

    private DelegateCommand _agregarGrupo;
    public DelegateCommand AgregarGrupo => _agregarGrupo ??= new DelegateCommand(ExecuteAgregarGrupo);

    void ExecuteAgregarGrupo()
    {
        // No parameters are sent, so the form falls back to "Nuevo Grupo" with an empty DTO.
        regionManager.RequestNavigate("ContentRegion", Core.ViewNames.IUGrupoView);
    }

    /// <summary>
    /// The method is async void because the interface method returns void, so any exception from
    /// the awaited request is caught here. Because IsNavigationTarget returns true, this reload
    /// runs on every visit, including the return from the group form.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        try
        {
            // An EscuelaId of 0 means no school is chosen. Returning here still runs the finally
            // block, which publishes false even though true was never published.
            if (session == null || session.EscuelaId == 0)
            {
                MessageBox.Show("La sesión es inválida o no se ha definido una escuela.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(true);

            List<GruposOutputDto>? gruposRecords = await requestor.SendRequest<List<GruposOutputDto>>(RestSharp.Method.Get, $"api/Escuelas/Grupos/xEscuela/{session.EscuelaId}");
            if (gruposRecords == null || !gruposRecords.Any())
            {
                MessageBox.Show("No se encontraron grupos para esta escuela.", "Información", MessageBoxButton.OK, MessageBoxImage.Information);
                Grupos = new ObservableCollection<GruposOutputDto>();
                return;
            }
            // Rows with a blank name are dropped and the rest are sorted by name, e.g. names "B",
            // " ", "A" become "A", "B". If every name is blank, the list ends up empty and no
            // information message is shown.
            var gruposTmp = gruposRecords
                .Where(g => !string.IsNullOrWhiteSpace(g.NombreGrupo))
                .OrderBy(g => g.NombreGrupo)
                .ToList();
            Grupos = new ObservableCollection<GruposOutputDto>(gruposTmp);

        }
        catch (Exception ex)
        {
            MessageBox.Show($"Ocurrió un error al obtener los grupos: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            Grupos = new ObservableCollection<GruposOutputDto>();
        }
        finally
        {
            // Ocultar la barra de progreso
            eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);
        }
    }

    /// <summary>
    /// Returning true lets Prism reuse the existing instance for this view, so navigating here
    /// again refetches the data in OnNavigatedTo.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
}
