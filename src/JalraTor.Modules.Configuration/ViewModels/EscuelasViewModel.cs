/*
 * Fetches the list of schools from the API whenever its view is navigated to, orders it by school
 * name and exposes it as a bindable collection. Editing sends the chosen school to IUEscuelaView
 * in the ContentRegion under the key "Escuela", while adding navigates there without parameters.
 * The load is bracketed by RequestProgressBarEvent publications, and any failure leaves an empty
 * list instead of stale data.
 */
using JalraTor.Core;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Mes.Domain.Dto;
using Mes.Domain.Dto.Estados;
using Mes.Domain.Dto.Escuelas;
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

namespace JalraTor.Modules.Configuration.ViewModels
{
    public class EscuelasViewModel : BindableBase, INavigationAware
    {
        private readonly IRequestor requestor;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        private ObservableCollection<EscuelasOutPut> escuelas;
        private DelegateCommand<EscuelasOutPut> _editEscuela;
        private DelegateCommand _agregarEscuela;

        public ObservableCollection<EscuelasOutPut> Escuelas
        {
            get => escuelas;
            set => SetProperty(ref escuelas, value);
        }

        public EscuelasViewModel(IRequestor requestor, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Lazily created and cached in _editEscuela, so repeated reads return the same command.
        /// </summary>
        public DelegateCommand<EscuelasOutPut> EditEscuela => _editEscuela ?? (_editEscuela = new DelegateCommand<EscuelasOutPut>(ExecuteEditEscuela));
        void ExecuteEditEscuela(EscuelasOutPut parameter)
        {
            var navigationParam = new NavigationParameters
            {
                { "Escuela", parameter }
            };

            // The parameter is forwarded as received, including null if the binding supplies none.
            regionManager.RequestNavigate("ContentRegion", ViewNames.IUEscuelaView, navigationParam);
        }

        public DelegateCommand AgregarEscuela => _agregarEscuela ?? (_agregarEscuela = new DelegateCommand(ExecuteAgregarEscuela));
        /// <summary>
        /// Navigates with no parameters, so the target view receives no "Escuela" entry in this
        /// case.
        /// </summary>
        void ExecuteAgregarEscuela()
        {
            regionManager.RequestNavigate("ContentRegion", ViewNames.IUEscuelaView);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // True means Prism may reuse the existing instance on every navigation; the data is
            // still refreshed in OnNavigatedTo.
            return true;
        }

        /// <summary>
        /// async void is required by the interface signature, so any exception must be caught
        /// inside this method or it would escape to the dispatcher.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                if (eventAggregator == null || requestor == null)
                {
                    MessageBox.Show("No se pudieron cargar las dependencias necesarias.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

                var RespEscuelas = await requestor.SendRequest<List<EscuelasOutPut>>(Method.Get, "api/Escuelas");

                if (RespEscuelas != null && RespEscuelas.Any())
                {
                    // For example, schools received as "Norte", "Centro" are shown as Centro,
                    // Norte; ties keep the server's order because OrderBy is stable.
                    var escuelasOrdenadas = RespEscuelas.OrderBy(e => e.NombreEscuela).ToList();
                    Escuelas = new ObservableCollection<EscuelasOutPut>(escuelasOrdenadas);
                }
                else
                {
                    MessageBox.Show("No se encontraron escuelas registradas.", "Información", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Assigned after the dialog closes, so the old list remains visible while the
                    // message is shown.
                    Escuelas = new ObservableCollection<EscuelasOutPut>();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cargar las escuelas: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Clearing here means a failed load shows an empty list rather than the schools
                // from an earlier visit.
                Escuelas = new ObservableCollection<EscuelasOutPut>();
            }
            finally
            {
                // Executes on every path through the try, so the indicator switched on before the
                // request is always switched off.
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            }
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }
    }
}
