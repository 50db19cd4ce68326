/*
 * Lists the moderators of the session's school sorted by name, and sends the user to
 * IUModeradorView. Editing passes the chosen moderator under the "Moderador" parameter, and adding
 * passes no parameter. The list is fetched again on every navigation to this view and replaces the
 * whole collection.
 */
using Mes.Domain.Dto.Moderadores;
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

public class ModeradoresViewModel : BindableBase, INavigationAware
{
    private readonly IRequestor requestor;
    private readonly IRegionManager regionManager;
    private readonly DesktopSession session;
    private readonly IEventAggregator eventAggregator;

    private ObservableCollection<ModeradorOutput> moderadores;
    public ObservableCollection<ModeradorOutput> Moderadores
    {
        get => moderadores;
        set => SetProperty(ref moderadores, value);
    }

    public ModeradoresViewModel(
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

    private DelegateCommand<ModeradorOutput> _editModerador;
    public DelegateCommand<ModeradorOutput> EditModerador =>
        _editModerador ?? (_editModerador = new DelegateCommand<ModeradorOutput>(ExecuteEditModerador));

    /// <summary>
    /// The parameter is whatever row the view binds to the command. It is passed to the edit view
    /// unchanged.
    /// </summary>
    void ExecuteEditModerador(ModeradorOutput parameter)
    {
        var parametro = new NavigationParameters
        {
            { "Moderador", parameter },
        };
        regionManager.RequestNavigate("ContentRegion", ViewNames.IUModeradorView, parametro);
    }

    private DelegateCommand _agregarModerador;
    public DelegateCommand AgregarModerador =>
        (_agregarModerador ?? (_agregarModerador = new DelegateCommand(ExecuteAgregarModerador)));

    void ExecuteAgregarModerador()
    {
        // No parameters are sent, unlike ExecuteEditModerador.
        regionManager.RequestNavigate("ContentRegion", ViewNames.IUModeradorView);
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        try
        {
            // The session is checked before the progress bar is shown. The finally block still
            // publishes false on this early return.
            if (session == null || session.EscuelaId <= 0)
            {
                MessageBox.Show("Sesión no válida. No se pudo obtener el ID de la escuela.", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            this.eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

            var moderadoresList = await requestor.SendRequest<List<ModeradorOutput>>(Method.Get,
                                    $"api/Moderadores/xEscuela/{session.EscuelaId}", null);

            // A null reply replaces the list with an empty collection, so rows from an earlier
            // visit are not left showing.
            if (moderadoresList == null)
            {
                MessageBox.Show("No se pudo obtener la lista de moderadores.", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                Moderadores = new ObservableCollection<ModeradorOutput>();
                return;
            }

            // Ordenar por nombre
            moderadoresList = moderadoresList.OrderBy(m => m.Nombre).ToList();

            // Asignar al ObservableCollection
            Moderadores = new ObservableCollection<ModeradorOutput>(moderadoresList);
        }
        catch (Exception ex)
        {
            // An exception leaves Moderadores as it was before this navigation.
            MessageBox.Show($"Ocurrió un error al obtener los moderadores: {ex.Message}", "Error",
                            MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            this.eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
        }
    }

    /// <summary>
    /// Returning true lets Prism reuse this instance, which is why OnNavigatedTo reloads the list
    /// every time.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        
    }
}
