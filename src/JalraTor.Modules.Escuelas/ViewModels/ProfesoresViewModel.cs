/*
 * Lists the teachers of the session's school sorted by surname. It opens IUProfesorView with the
 * chosen teacher under the "Profesor" parameter for editing, or with no parameter for adding one.
 * The list is fetched again on every navigation to this view. The navigation callbacks are
 * implemented explicitly, so Prism reaches them through INavigationAware.
 */
using Mes.Domain.Dto.Escuelas;
using JalraTor.Core;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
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

namespace JalraTor.Modules.Escuelas.ViewModels;

public class ProfesoresViewModel : BindableBase, INavigationAware
{
    private readonly IRequestor requestor;
    private readonly IRegionManager regionManager;
    private readonly DesktopSession session;
    private readonly IEventAggregator eventAggregator;

    private ObservableCollection<ProfesoresOutput> profesores;
    public ObservableCollection<ProfesoresOutput> Profesores
    {
        get => profesores;
        set => SetProperty(ref profesores, value);
    }

    public ProfesoresViewModel(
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

    private DelegateCommand<ProfesoresOutput> _editProfesor;
    public DelegateCommand<ProfesoresOutput> EditProfesor =>
        _editProfesor ?? (_editProfesor = new DelegateCommand<ProfesoresOutput>(ExecuteEditProfesor));

    /// <summary>
    /// The "Profesor" key must match the one IUProfesorViewModel looks for, or the target view
    /// opens as a new teacher.
    /// </summary>
    void ExecuteEditProfesor(ProfesoresOutput parameter)
    {
        var parametro = new NavigationParameters
        {
            { "Profesor", parameter },
        };
        regionManager.RequestNavigate("ContentRegion", ViewNames.IUProfesorView, parametro);
    }

    private DelegateCommand _agregarProfesor;
    public DelegateCommand AgregarProfesor =>
        (_agregarProfesor ?? (_agregarProfesor = new DelegateCommand(ExecuteAgregarProfesor)));

    void ExecuteAgregarProfesor()
    {
        // Without parameters IUProfesorViewModel takes its "Nuevo Profesor" branch and starts an
        // empty record.
        regionManager.RequestNavigate("ContentRegion", ViewNames.IUProfesorView);
    }

    async void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
    {
        try
        {
            // Validar sesión y obtener ID de la escuela
            if (session == null || session.EscuelaId <= 0)
            {
                // The session is checked before the progress bar is shown. The finally block still
                // publishes false on this early return.
                MessageBox.Show("Sesión inválida. No se encontró un ID de escuela válido.", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

            // Obtener lista de profesores
            var profesoresList = await requestor.SendRequest<List<ProfesoresOutput>>(
                Method.Get, $"api/Escuelas/Profesores/xEscuela/{session.EscuelaId}", null);

            // Verificar respuesta
            if (profesoresList == null)
            {
                MessageBox.Show("No se pudieron obtener los profesores.", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                // A null reply replaces the list with an empty collection, so rows from an earlier
                // visit are not left showing.
                Profesores = new ObservableCollection<ProfesoresOutput>();
                return;
            }

            // Ordenar y llenar colección observable
            Profesores = new ObservableCollection<ProfesoresOutput>(
                profesoresList.OrderBy(p => p.Apellidos)
            );
        }
        catch (Exception ex)
        {
            // An exception leaves Profesores as it was before this navigation.
            MessageBox.Show($"Error al obtener los profesores: {ex.Message}", "Error",
                            MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
        }
    }

    /// <summary>
    /// Returning true lets Prism reuse this instance, so the list is reloaded each time the view is
    /// shown again.
    /// </summary>
    bool INavigationAware.IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
    {
        
    }
}
