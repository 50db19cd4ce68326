/*
 * Retrieves the states catalog each time its view becomes active, sorts it by state name and binds
 * it through Estados. Edit and add commands both target IUEstadoView in the ContentRegion; editing
 * adds the selected item under the key "Estado". Progress is signalled through
 * RequestProgressBarEvent before and after the request. Both an empty result and an error leave an
 * empty collection.
 */
using JalraTor.Core;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Mes.Domain.Dto;
using Mes.Domain.Dto.Estados;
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
    public class EstadoViewModel : BindableBase, INavigationAware
    {
        private readonly IRequestor requestor;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        private ObservableCollection<EstadoOutput> estados;
        private DelegateCommand<EstadoOutput> _editEstado;
        private DelegateCommand _agregarEstado;
        public ObservableCollection<EstadoOutput> Estados
        {
            get { return estados; }
            set { SetProperty(ref estados, value); }
        }

        public EstadoViewModel(IRequestor requestor, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
        }
        /// <summary>
        /// Built on first access and reused afterwards, so the view always binds to one command
        /// instance.
        /// </summary>
        public DelegateCommand<EstadoOutput> EditEstado => _editEstado ?? (_editEstado = new DelegateCommand<EstadoOutput>(ExecuteEditEstado));
        void ExecuteEditEstado(EstadoOutput parameter)
        {
            var navigationParam = new NavigationParameters
            {
                {"Estado", parameter }
            };

            // Only this path supplies the "Estado" parameter; ExecuteAgregarEstado navigates to
            // the same view without it.
            regionManager.RequestNavigate("ContentRegion", ViewNames.IUEstadoView, navigationParam);
        }

        public DelegateCommand AgregarEstado => _agregarEstado ?? (_agregarEstado = new DelegateCommand(ExecuteAgregarEstado));
        void ExecuteAgregarEstado()
        {
            regionManager.RequestNavigate("ContentRegion", ViewNames.IUEstadoView);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism can reuse this instance; fresh data still comes from
            // OnNavigatedTo.
            return true;
        }

        /// <summary>
        /// async void matches INavigationAware; with no task to await, errors are handled in the
        /// catch below.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                if (eventAggregator == null || requestor == null)
                {
                    MessageBox.Show("Error: Las dependencias no están disponibles.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

                var RespEstado = await requestor.SendRequest<List<EstadoOutput>>(Method.Get, "api/Catalogos/Estados");

                if (RespEstado != null && RespEstado.Any())
                {
                    // Ordered by the Estado text; equal names keep the server's relative order
                    // because OrderBy is stable.
                    var EstadosOrdenados = RespEstado.OrderBy(e => e.Estado).ToList();
                    Estados = new ObservableCollection<EstadoOutput>(EstadosOrdenados);
                }
                else
                {
                    // Cleared before the blocking dialog opens, so the grid is already empty while
                    // the message is displayed.
                    Estados = new ObservableCollection<EstadoOutput>();
                    MessageBox.Show("No se encontraron estados disponibles.", "Información", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Also cleared before the error dialog, so stale states never stay visible after a
                // failed load.
                Estados = new ObservableCollection<EstadoOutput>();

                MessageBox.Show($"Ocurrió un error al cargar los estados: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on success, on an empty result and after an exception, switching the
                // progress indicator back off.
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            }
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }
    }
}
