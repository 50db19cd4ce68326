/*
 * Drives an add-or-edit form for one CiudadOutput record and its Estado choice. When the view is
 * navigated to, OnNavigatedTo loads the Estado list from the server and sorts it. It then fills
 * the form from a "Ciudad" navigation parameter, or starts a blank record when that parameter is
 * absent. The GuardarCambios command validates the form and sends an insert by POST when the
 * record's Id is 0, or an update by PUT otherwise. After a save attempt that does not throw, it
 * returns to the Ciudades list. Server work in both methods is bracketed by
 * RequestProgressBarEvent publications of true and then false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
    public class IUCiudadViewModel : ViewModelBase, INavigationAware
    {
        private readonly IRequestor requestor;
        /// <summary>
        /// Supplies ModeradorId, which is recorded as AgregadoPor on insert and ModificadoPor on
        /// update.
        /// </summary>
        private readonly DesktopSession session;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        public IUCiudadViewModel(IRequestor requestor, DesktopSession session, IRegionManager regionManager,
            IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.session = session;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Record bound to the form. An Id of 0 marks a new record and any other Id an existing
        /// one, which decides POST versus PUT on save.
        /// </summary>
        private CiudadOutput ciudadOutput;

        public CiudadOutput CiudadOutput
        {
            get => ciudadOutput;
            set => SetProperty(ref ciudadOutput, value);
        }
        /// <summary>
        /// Choices for the Estado picker, replaced wholesale on each navigation rather than edited
        /// in place.
        /// </summary>
        private ObservableCollection<EstadoOutput> estados;

        public ObservableCollection<EstadoOutput> Estados
        {
            get => estados;
            set => SetProperty(ref estados, value);
        }

        /// <summary>
        /// Estado chosen in the form. Its Id, not CiudadOutput.Estado, is what gets sent on save.
        /// </summary>
        private EstadoOutput selectedEstado;

        public EstadoOutput SelectedEstado
        {
            get => selectedEstado;
            set => SetProperty(ref selectedEstado, value);
        }

        private DelegateCommand _guardarCambios;

        public DelegateCommand GuardarCambios
        {
            // Built lazily on first read and cached, so every binding gets the same command
            // instance.
            get { return _guardarCambios ?? (_guardarCambios = new DelegateCommand(ExecuteGuardarCambios)); }
        }

        private async void ExecuteGuardarCambios()
        {
            // The null check comes before the Ciudad text is read, so the text access cannot
            // dereference null. Each failed check shows a message and sends nothing.
            if (ciudadOutput == null || string.IsNullOrWhiteSpace(ciudadOutput.Ciudad))
            {
                MessageBox.Show("El campo Ciudad es obligatorio");
                return;
            }
            // An Id of 0 is rejected like null, so an entry without a server Id cannot be saved.
            if (SelectedEstado == null || SelectedEstado.Id == 0)
            {
                MessageBox.Show("Debe seleccionar un estado válido");
                return;
            }

            if (session == null || session.ModeradorId == 0)
            {
                MessageBox.Show("Sesión inválida. Intente iniciar sesión nuevamente.");
                return;
            }
            try
            {
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
                Ciudad result = null;
                // An Id of 0 comes from OnNavigatedTo's add path. For example, Ciudad "Leon" with
                // Id 0 is posted as "LEON", while the same text with Id 7 is sent by PUT as an
                // UpdateCiudadDto with Id 7.
                if (ciudadOutput.Id == 0)
                {
                    var agregarCiudad = new InsertCiudadDto
                    {
                        Ciudad = ciudadOutput.Ciudad.ToUpper(),
                        EstadoId = SelectedEstado.Id,
                        AgregadoPor = session.ModeradorId
                    };

                    result = await requestor.SendRequest<Ciudad>(RestSharp.Method.Post, "api/Catalogos/Ciudades", agregarCiudad);
                }
                else
                {
                    var actualizarCiudad = new UpdateCiudadDto
                    {
                        Id = ciudadOutput.Id,
                        Nombre = ciudadOutput.Ciudad.ToUpper(),
                        EstadoId = SelectedEstado.Id,
                        ModificadoPor = session.ModeradorId
                    };
                    result = await requestor.SendRequest<Ciudad>(RestSharp.Method.Put, "api/Catalogos/Ciudades", actualizarCiudad);
                }
                // A null result is reported as a failure, but the view still navigates back to the
                // list below. Only an exception keeps the user on this form.
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                if (result != null)
                {
                    MessageBox.Show("La ciudad se actualizó con éxito");
                }
                else
                {
                    MessageBox.Show("La ciudad no se pudo actualizar");
                }
                regionManager.RequestNavigate("ContentRegion", ViewNames.CiudadesView);
            }
            catch (System.Exception ex)
            {
                // Exceptions from either request land here. The indicator is cleared and the form
                // stays open with its entries intact, since this path does not navigate.
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                MessageBox.Show("Ocurrió un error al procesar la solicitud: " + ex.Message);
            }

            
        }

        /// <summary>
        /// Runs on every navigation to this view. Because IsNavigationTarget returns true, Prism
        /// reuses this instance, so all form state is reset here from the parameters and a freshly
        /// loaded Estado list.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
            try
            {
                var estados = await requestor.SendRequest<List<EstadoOutput>>(RestSharp.Method.Get, "api/Catalogos/Estados", null);

                // A null or empty list leaves the form in add mode with nothing selectable. The
                // return skips the selection code below, whose First calls need at least one
                // entry.
                if (estados == null || !estados.Any())
                {
                    MessageBox.Show("No se encontraron estados disponibles.");
                    Estados = new ObservableCollection<EstadoOutput>();
                    SelectedEstado = null;
                    CiudadOutput = new CiudadOutput();
                    Title = "Agregar Ciudad";
                    return;
                }
                // Sorted by Estado name, so the default taken by First is the alphabetically first
                // entry. For names "SONORA" and "JALISCO", "JALISCO" is chosen.
                Estados = new ObservableCollection<EstadoOutput>(estados.OrderBy(x => x.Estado));
                if (navigationContext.Parameters.ContainsKey("Ciudad"))
                {
                    Title = "Editando Ciudad"; 
                    // A null parameter value falls back to an empty record, which has no Estado
                    // and so takes the first-entry branch below.
                    CiudadOutput = navigationContext.Parameters.GetValue<CiudadOutput>("Ciudad") ?? new CiudadOutput();
                    if (CiudadOutput.Estado != null)
                    {
                        // Matches by Id against the freshly loaded list, so the selection is an
                        // instance from Estados rather than the object held inside CiudadOutput.
                        SelectedEstado = Estados.FirstOrDefault(x => x.Id == CiudadOutput.Estado.Id);
                        if (SelectedEstado == null)
                        {
                            SelectedEstado = Estados.First();
                            MessageBox.Show(
                                "El estado asociado a la ciudad no se encontró. Se seleccionó el primer estado disponible.");
                        }
                    }
                    else
                    {
                        SelectedEstado = Estados.First();
                        MessageBox.Show("La ciudad no tiene un estado asignado. Se seleccionó el primer estado disponible.");
                    }
                }
                else
                {
                    Title = "Agregando Ciudad";
                    SelectedEstado = Estados.First(); 
                    CiudadOutput = new CiudadOutput();
                }
            }
            catch (System.Exception ex)
            {
                // Any load failure resets the form to an empty add state. The finally block hides
                // the indicator on this path and on every other one.
                MessageBox.Show("Error al cargar los estados: " + ex.Message);
                Estados = new ObservableCollection<EstadoOutput>();
                SelectedEstado = null;
                CiudadOutput = new CiudadOutput();
                Title = "Agregar Ciudad";
            }
            finally
            {
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            }

        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance instead of creating a new one for
            // each navigation request.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }
    }
}
