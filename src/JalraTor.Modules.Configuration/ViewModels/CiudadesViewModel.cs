/*
 * Loads the city catalog from the API each time its view is navigated to, sorts it by name and
 * exposes it for binding. Edit and add commands both navigate the ContentRegion to IUCiudadView,
 * but only editing passes the selected city, under the key "Ciudad". While the request runs, a
 * progress indicator is switched on and off through RequestProgressBarEvent on the event
 * aggregator.
 */
using JalraTor.Core;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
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
    public class CiudadesViewModel : BindableBase, INavigationAware
    {
        private readonly IRequestor requestor;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        private ObservableCollection<CiudadOutput> ciudades;
        private DelegateCommand<CiudadOutput> _editCiudad;
        private DelegateCommand _agregarCiudad;

        public ObservableCollection<CiudadOutput> Ciudades
        {
            get => ciudades;
            set => SetProperty(ref ciudades, value);
        }

        public CiudadesViewModel(IRequestor requestor, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
        }
        /// <summary>
        /// Created on first read and then cached, so every binding gets the same command instance.
        /// </summary>
        public DelegateCommand<CiudadOutput> EditCiudad => _editCiudad ?? (_editCiudad = new DelegateCommand<CiudadOutput>(ExecuteEditCiudad));
        void ExecuteEditCiudad(CiudadOutput parameter)
        {
            var navigationParam = new NavigationParameters
            {
                { "Ciudad", parameter }
            };

            regionManager.RequestNavigate("ContentRegion", ViewNames.IUCiudadView, navigationParam);
        }

        public DelegateCommand AgregarCiudad => _agregarCiudad ?? (_agregarCiudad = new DelegateCommand(ExecuteAgregarCiudad));
        void ExecuteAgregarCiudad()
        {
            regionManager.RequestNavigate("ContentRegion", ViewNames.IUCiudadView);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse an existing instance for any request, and
            // OnNavigatedTo reloads the list each time.
            return true;
        }

        /// <summary>
        /// Declared async void to match INavigationAware, so no caller sees the task; all awaited
        /// work sits inside try so that failures become message boxes.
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

                var RespCiudades = await requestor.SendRequest<List<CiudadOutput>>(Method.Get, "api/Catalogos/Ciudades");

                if (RespCiudades != null && RespCiudades.Any())
                {
                    // Sorted on the client by city name; OrderBy is stable, so cities with the
                    // same name keep the server's order.
                    var ciudadesOrdenadas = RespCiudades.OrderBy(c => c.Ciudad).ToList();
                    Ciudades = new ObservableCollection<CiudadOutput>(ciudadesOrdenadas);
                }
                else
                {
                    // The dialog blocks before Ciudades is replaced, so the previous list stays
                    // visible until it is dismissed.
                    MessageBox.Show("No se encontraron ciudades.", "Información", MessageBoxButton.OK, MessageBoxImage.Information);
                    // An empty collection rather than null keeps bindings valid when the server
                    // returns nothing.
                    Ciudades = new ObservableCollection<CiudadOutput>();
                }
            }
            catch (Exception ex)
            {
                // Ciudades is not reset here, so after a failed reload the previously loaded list
                // stays on screen.
                MessageBox.Show($"Ocurrió un error al cargar las ciudades: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs after success, empty result or exception, so the indicator turned on above
                // is switched off again.
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            }
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }
    }
}
