/*
 * Drives an add-or-edit form for one EscuelasOutPut record and its Ciudad choice. OnNavigatedTo
 * fetches the Ciudad list, then fills the form from an "Escuela" navigation parameter or starts a
 * blank record. The GuardarCambios command checks the required text fields and the selected
 * Ciudad. It then builds an InsertEscuelasDto when Id is 0, or an UpdateEscuelaDto otherwise,
 * sends it by POST or PUT, and returns to the Escuelas list. Server calls in both methods are
 * wrapped by RequestProgressBarEvent publications of true and then false.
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
using Mes.Domain.Dto.Escuelas;
using Mes.Domain.Entities;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace JalraTor.Modules.Configuration.ViewModels
{
    public class IUEscuelaViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// requestor, regionManager and session are public read-only fields, so other code can
        /// reach them through this view model. eventAggregator stays private.
        /// </summary>
        public readonly IRequestor requestor;
        public readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        public readonly DesktopSession session;

        public IUEscuelaViewModel(IRequestor requestor, DesktopSession session, IRegionManager regionManager,
            IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.session = session;
        }

        /// <summary>
        /// Record bound to the form. An Id of 0 selects insert and any other Id selects update when
        /// saving.
        /// </summary>
        private EscuelasOutPut escuelasOutput;

        public EscuelasOutPut EscuelasOutput
        {
            get => escuelasOutput;
            set => SetProperty(ref escuelasOutput, value);
        }

        /// <summary>
        /// Kept in the order the server returns, unlike the Estado list in the Ciudad form, which
        /// is sorted by name.
        /// </summary>
        private ObservableCollection<CiudadOutput> ciudades;

        public ObservableCollection<CiudadOutput> Ciudades
        {
            get => ciudades;
            set => SetProperty(ref ciudades, value);
        }

        /// <summary>
        /// Ciudad chosen in the form. Its Id must be non-zero before any save is attempted.
        /// </summary>
        private CiudadOutput selectedCiudad;
        public CiudadOutput SelectedCiudad
        {
            get => selectedCiudad;
            set => SetProperty(ref selectedCiudad, value);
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

            // The null check comes first because each following check dereferences escuelasOutput.
            // The checks stop at the first failing field, so the user sees one message at a time.
            if (escuelasOutput == null )
            {
                MessageBox.Show("Error: No se recibió información de la escuela.");
                return;
            }
            // Clave, Nombre, Direccion, Telefono and Email must each hold non-whitespace text,
            // leaving UrlEscuela as the only optional text field.
            if (string.IsNullOrWhiteSpace(escuelasOutput.ClaveEscuela))
            {
                MessageBox.Show("El campo Clave Escuela es obligatorio");
                return;
            }
            if (string.IsNullOrWhiteSpace(escuelasOutput.NombreEscuela))
            {
                MessageBox.Show("El campo Nombre es obligatorio");
                return;
            }
            if (string.IsNullOrWhiteSpace(escuelasOutput.DireccionEscuela))
            {
                MessageBox.Show("El campo Direccion es obligatorio");
                return;
            }
            if (string.IsNullOrWhiteSpace(escuelasOutput.TelefonoEscuela))
            {
                MessageBox.Show("El campo Telefono es obligatorio");
                return;
            }
            if (string.IsNullOrWhiteSpace(escuelasOutput.EmailEscuela))
            {
                MessageBox.Show("El campo Email es obligatorio");
                return;
            }
            // An Id of 0 counts as no choice, the same as null.
            if (selectedCiudad == null || selectedCiudad.Id == 0)
            {
                MessageBox.Show("Debe seleccionar una ciudad válida.");
                return;
            }
            // Shown before the try, so both the catch path and the normal path below must hide it,
            // and each does so once.
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
            Escuela result = null;
            try
            {
               
                // Clave, Nombre and Direccion are upper-cased with the current culture before
                // sending, while Telefono, Email and Url go as typed. For example, Nombre "Centro
                // Norte" is sent as "CENTRO NORTE".
                if (escuelasOutput.Id == 0)
                {
                    var escuelaDto = new InsertEscuelasDto
                    {
                        ClaveEscuela = escuelasOutput.ClaveEscuela.ToUpper(),
                        NombreEscuela = escuelasOutput.NombreEscuela.ToUpper(),
                        DireccionEscuela = escuelasOutput.DireccionEscuela.ToUpper(),
                        TelefonoEscuela = escuelasOutput.TelefonoEscuela,
                        EmailEscuela = escuelasOutput.EmailEscuela,
                        UrlEscuela = escuelasOutput?.UrlEscuela,
                        CiudadId = selectedCiudad.Id,
                        AgregadoPor = session.ModeradorId,
                    };

                    result = await requestor.SendRequest<Escuela>(RestSharp.Method.Post, "api/Escuelas",
                        escuelaDto);
                }
                else
                {
                    // The update also carries Estatus from the loaded record unchanged, and sets
                    // ModificadoPor from the session where the insert sets AgregadoPor.
                    var escuelaDto = new UpdateEscuelaDto
                    {
                        Id = escuelasOutput.Id,
                        ClaveEscuela = escuelasOutput.ClaveEscuela.ToUpper(),
                        NombreEscuela = escuelasOutput.NombreEscuela.ToUpper(),
                        DireccionEscuela = escuelasOutput.DireccionEscuela.ToUpper(),
                        TelefonoEscuela = escuelasOutput.TelefonoEscuela,
                        EmailEscuela = escuelasOutput.EmailEscuela,
                        UrlEscuela = escuelasOutput?.UrlEscuela,
                        CiudadId = escuelasOutput.CiudadId != 0 ? escuelasOutput.CiudadId : selectedCiudad.Id,
                        Estatus = escuelasOutput.Estatus,
                        ModificadoPor = session.ModeradorId,
                    };
                    result = await requestor.SendRequest<Escuela>(RestSharp.Method.Put, "api/Escuelas",
                        escuelaDto);
                }
            }
            catch (System.Exception ex)
            {
                // On an exception the method returns without navigating, so the form keeps what
                // the user typed.
                MessageBox.Show("Ocurrió un error al guardar la escuela: " + ex.Message);
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                return;
            }
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            // A null result is reported as failure, yet navigation back to the list still happens
            // below.
            if (result != null)
            {
                MessageBox.Show("La escuela se actualizó con éxito");
            }
            else
            {
                MessageBox.Show("No se pudo actualizar la escuela");
            }
            regionManager.RequestNavigate("ContentRegion", ViewNames.EscuelasView); 
        }

        /// <summary>
        /// Called on each navigation here. Because IsNavigationTarget returns true, the same
        /// instance is reused, so fields are reassigned from the new request.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
            try
            {
                var ciudades = await requestor.SendRequest<List<CiudadOutput>>(RestSharp.Method.Get, "api/Catalogos/Ciudades", null);
                // A null or empty list returns early, which also skips the First calls below that
                // require at least one entry.
                if (ciudades == null || !ciudades.Any())
                {
                    MessageBox.Show("No se encontraron ciudades disponibles.");
                    Ciudades = new ObservableCollection<CiudadOutput>();
                    SelectedCiudad = null;
                    eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
                    return;
                }
                Ciudades = new ObservableCollection<CiudadOutput>(ciudades);
                // Edit mode depends only on the key being present. Its value is read next and may
                // still be null.
                if (navigationContext.Parameters.ContainsKey("Escuela"))
                {
                    Title = "Editando Escuela";
                    EscuelasOutput = navigationContext.Parameters.GetValue<EscuelasOutPut>
                        ("Escuela");
                    if (EscuelasOutput == null)
                    {
                        MessageBox.Show("Error al cargar la escuela.");
                        SelectedCiudad = Ciudades.First(); 
                        return;
                    }
                    // Selects the Ciudad whose Id equals the record's CiudadId. When none matches,
                    // FirstOrDefault leaves SelectedCiudad null, and the save check will then ask
                    // for a choice.
                    SelectedCiudad = Ciudades.FirstOrDefault(c => c.Id == EscuelasOutput.CiudadId);
                }
                else
                {
                    Title = "Agregando Escuela";
                    EscuelasOutput = new EscuelasOutPut();
                    // A new record starts with the first Ciudad in server order preselected.
                    SelectedCiudad = Ciudades.First();  
                }
            }
            catch (System.Exception ex)
            {
                // A load failure empties the Ciudad list and clears the choice. The finally block
                // hides the indicator here and on every other path.
                MessageBox.Show("Error al cargar las ciudades: " + ex.Message);
                Ciudades = new ObservableCollection<CiudadOutput>();
                SelectedCiudad = null; 
            }
            finally
            {
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }
    }
}
