/*
 * Drives an add-or-edit form for one EstadoOutput record, whose only edited field is its name.
 * OnNavigatedTo needs no server call: it takes the record from an "Estado" navigation parameter or
 * starts a blank one, and sets the title to match. The GuardarCambios command requires a non-blank
 * name. It posts an InsertEstadoDto when Id is 0 or puts an UpdateEstadoDto otherwise, then
 * navigates back to the Estado list whatever the outcome.
 */
using System.Windows;
using JalraTor.Core;
using JalraTor.Core.Mvvm;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Mes.Domain.Dto.Estados;
using Mes.Domain.Entities;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

namespace JalraTor.Modules.Configuration.ViewModels
{
    public class IUEstadoViewModel : ViewModelBase, INavigationAware
    {
        private readonly IRequestor requestor;
        /// <summary>
        /// Supplies ModeradorId, stored as AgregadoPor on insert and ModificadoPor on update.
        /// </summary>
        private readonly DesktopSession session;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        public IUEstadoViewModel(IRequestor requestor, DesktopSession session, IRegionManager regionManager,
            IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.session = session;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
        }


        /// <summary>
        /// Bound record. An Id of 0 means new and selects the POST branch on save.
        /// </summary>
        private EstadoOutput estadoOutput;

        public EstadoOutput EstadoOutput
        {
            get => estadoOutput;
            set => SetProperty(ref estadoOutput, value);
        }

        private DelegateCommand _guardarCambios;

        /// <summary>
        /// Built lazily on first read and cached, so every binding gets the same command instance.
        /// </summary>
        public DelegateCommand GuardarCambios
        {
            get { return _guardarCambios ?? (_guardarCambios = new DelegateCommand(ExecuteGuardarCambios)); }
        }

        private async void ExecuteGuardarCambios()
        {
            // Rejects a missing record or a blank name before the progress indicator is shown, so
            // these early returns need no cleanup.
            if (EstadoOutput == null || string.IsNullOrWhiteSpace(EstadoOutput.Estado))
            {
                MessageBox.Show("El campo Estado es obligatorio");
                return;
            }
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
            Estado result = null;
            try
            {
                if (estadoOutput == null)
                {
                    MessageBox.Show("No se encontró información del estado para actualizar.");
                    eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                    return;
                }
                // The name is upper-cased before sending in both branches. For example, "Jalisco"
                // goes out as "JALISCO", by POST with Id 0 or by PUT carrying the existing Id.
                if (estadoOutput.Id == 0)
                {
                    var agregarEstado = new InsertEstadoDto
                    {
                        Estado = EstadoOutput.Estado.ToUpper(),
                        AgregadoPor = session.ModeradorId
                    };

                    result = await requestor.SendRequest<Estado>(RestSharp.Method.Post, "api/Catalogos/Estados",
                        agregarEstado);
                }
                else
                {
                    var actualizarEstado = new UpdateEstadoDto
                    {
                        Id = estadoOutput.Id,
                        Estado = estadoOutput.Estado.ToUpper(),
                        ModificadoPor = session.ModeradorId
                    };

                    result = await requestor.SendRequest<Estado>(RestSharp.Method.Put, "api/Catalogos/Estados",
                        actualizarEstado);

                }
            }
            catch (System.Exception ex)
            {
                // The exception is reported but not rethrown, so execution continues past the
                // finally with result still null.
                MessageBox.Show("Error al guardar el estado: " + ex.Message);
            }
            finally
            {
                // Runs on success and failure alike, so the indicator is hidden whichever way the
                // request ends.
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            }
            // After an exception this branch also shows the failure message, and navigation to the
            // Estado list follows on every path that reached the request.
            if (result != null)
            {
               MessageBox.Show("El estado se actualizó con éxito");
            }
            else
            {
                MessageBox.Show("El estado no se pudo actualizar");
            }
            regionManager.RequestNavigate("ContentRegion", ViewNames.EstadoView); 
        }

        /// <summary>
        /// Synchronous, unlike the other two forms, because the record arrives whole in the
        /// parameters and nothing needs loading.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // These two guards return before touching EstadoOutput or Title, so the form keeps its
            // previous values on these paths.
            if (navigationContext == null)
            {
                MessageBox.Show("Error: contexto de navegación no disponible.");
                return;
            }
            if (navigationContext.Parameters == null)
            {
                MessageBox.Show("Error: parámetros de navegación no disponibles.");
                return;
            }
            if (navigationContext.Parameters.ContainsKey("Estado"))
            {
                // The as cast yields null for a value of any other type. That case is handled like
                // a missing record: the form falls back to add mode with a blank EstadoOutput.
                var estado = navigationContext.Parameters["Estado"] as EstadoOutput;
                if (estado != null)
                {
                    Title = "Editando Estado"; 
                    EstadoOutput = estado;
                }
                else
                {
                    MessageBox.Show("El parámetro 'Estado' no es válido.");
                    EstadoOutput = new EstadoOutput();
                    Title = "Agregando Estado"; 
                }
            }
            else
            {
                Title = "Agregando Estado";
                EstadoOutput = new EstadoOutput();
            }
        }


        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // True lets Prism reuse this instance for later navigations, so OnNavigatedTo must
            // reset EstadoOutput and Title each time, which every branch past its two null guards
            // does.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
          
        }
    }
}
