/*
 * Prism view model behind the form that adds or edits a moderator. OnNavigatedTo picks the mode
 * from whether the navigation parameters carry "Moderador", then fills ModeradorOutput and
 * SelectorHelper, a checkbox list with one entry per role in roles. The GuardarCambios command
 * runs ExecuteGuardarCambios, which validates the form and session and turns the checked entries
 * back into Rol values. It POSTs an insert DTO when ModeradorOutput.Id is zero and PUTs an update
 * DTO otherwise. The progress bar event is raised around the request, and a successful save
 * navigates back to ModeradoresView in ContentRegion.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using JalraTor.Core;
using JalraTor.Core.Helpers;
using JalraTor.Core.Mvvm;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using RestSharp;
using Mes.Domain.Entities;
using Mes.Domain.Dto.Moderadores;
using Mes.Domain.Entities.Enums;
using Mes.Domain.Services;

namespace JalraTor.Modules.Escuelas.ViewModels
{
    public class IUModeradorViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Injected services. regionManager and eventAggregator are only used through
        /// null-conditional calls, but requestor is called directly.
        /// </summary>
        private readonly IRequestor requestor;
        private readonly DesktopSession session;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        private ModeradorOutput moderadorOutput;
        public ModeradorOutput ModeradorOutput
        {
            get { return moderadorOutput; }
            set { SetProperty(ref moderadorOutput, value); }
        }

        private ObservableCollection<HelpSelector> selectorHelper;
        public ObservableCollection<HelpSelector> SelectorHelper
        {
            get { return selectorHelper; }
            set { SetProperty(ref selectorHelper, value); }
        }

        /// <summary>
        /// Built once in the constructor and reused on every navigation to build SelectorHelper, so
        /// Ninguno is never offered as a permission.
        /// </summary>
        private List<Rol> roles;

        public IUModeradorViewModel(
            IRequestor requestor,
            DesktopSession session,
            IRegionManager regionManager,
            IEventAggregator eventAggregator)
        {
            this.requestor = requestor;
            this.session = session;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            // EXCLUIR el valor "Ninguno" (ninguno)
            roles = Enum.GetValues<Rol>().ToList();
            roles.Remove(Rol.Ninguno); // Remover "Ninguno"
        }

        private DelegateCommand _guardarCambios;

        /// <summary>
        /// Created on first read and cached, so bindings always get the same command instance.
        /// </summary>
        public DelegateCommand GuardarCambios =>
            _guardarCambios ?? (_guardarCambios = new DelegateCommand(ExecuteGuardarCambios));

        /// <summary>
        /// Every validation failure shows a message and returns before any request is sent. The
        /// checks run in order: the model, then Nombre, Email presence, Email format, Celular, at
        /// least one checked permission, and finally the session.
        /// </summary>
        async void ExecuteGuardarCambios()
        {
            // Validaciones básicas
            if (ModeradorOutput is null)
            {
                MessageBox.Show("No se encontró la información del moderador.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (string.IsNullOrWhiteSpace(ModeradorOutput.Nombre))
            {
                MessageBox.Show("El campo Nombre es obligatorio", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(ModeradorOutput.Email))
            {
                MessageBox.Show("El campo Email es obligatorio", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!CommonUtilities.IsValidEmail(ModeradorOutput.Email))
            {
                MessageBox.Show("El campo Email debe ser un correo válido", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(ModeradorOutput.Celular))
            {
                MessageBox.Show("El campo Celular es obligatorio", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (SelectorHelper == null || !SelectorHelper.Any(x => x.Selected))
            {
                MessageBox.Show("Es obligatorio seleccionar al menos un permiso", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Validar que session no sea null
            if (session is null || session.EscuelaId == 0 || session.ModeradorId == 0)
            {
                // Zero ids count as no valid login, because they would be sent as EscuelaId,
                // AgregadoPor and ModificadoPor below.
                MessageBox.Show("La sesión no es válida. Verifique que haya iniciado sesión correctamente.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(true);

                Moderador moderador = default;
                string contrasenaInicial = null;
                var permissions = new List<Rol>();
                
                try
                {
                    // Only entries that are both checked and whose Display names a defined Rol are
                    // kept. Display was filled from Rol.ToString(), so each name parses back to
                    // its role; for example, a checked "Ninguno" could never appear because it was
                    // removed from roles.
                    permissions = (from x in SelectorHelper
                                where x.Selected && Enum.IsDefined(typeof(Rol), x.Display)
                                select Enum.Parse<Rol>(x.Display!)).ToList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error al asignar roles: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Verificar si es creación o actualización
                if (ModeradorOutput.Id == 0)
                {
                    // Creación: UserName y UserPass son obligatorios
                    contrasenaInicial = GenerarContrasenaInicial(12);
                    // An Id of zero means a new moderator. The trimmed Email doubles as UserName,
                    // Nombre is upper-cased and then trimmed, and the generated password is sent
                    // through Hasher.HashString rather than as typed text.
                    InsertModeradorDto moderadorDto = new()
                    {
                        UserName = ModeradorOutput.Email.Trim(),
                        UserPass = Hasher.HashString(contrasenaInicial),
                        Nombre = ModeradorOutput.Nombre.ToUpper().Trim(),
                        Email = ModeradorOutput.Email.Trim(),
                        Celular = ModeradorOutput.Celular.Trim(),
                        EscuelaId = session.EscuelaId,
                        AgregadoPor = session.ModeradorId,
                        Roles = permissions
                    };

                    // A null result is treated as a failed save further down.
                    moderador = await requestor.SendRequest<Moderador>(Method.Post, "api/Moderadores", moderadorDto);
                }
                else
                {
                    // Actualización: UserName y UserPass NO van
                    UpdateModeradorDto moderadorDto = new()
                    {
                        Id = ModeradorOutput.Id,
                        Nombre = ModeradorOutput.Nombre.ToUpper().Trim(),
                        Email = ModeradorOutput.Email.Trim(),
                        Celular = ModeradorOutput.Celular.Trim(),
                        Estatus = Estatus.Activo,
                        ModificadoPor = session.ModeradorId,
                        Roles = permissions
                    };

                    // The update DTO carries no user name or password and always sets Estatus to
                    // Activo.
                    moderador = await requestor.SendRequest<Moderador>(Method.Put, "api/Moderadores", moderadorDto);
                }

                // The bar is hidden before any message box, since MessageBox.Show blocks until the
                // user closes it.
                eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);

                if (moderador is not null)
                {
                    // contrasenaInicial is only set on the creation path, so the plain password is
                    // shown to the user once, here, and then discarded.
                    if (contrasenaInicial is not null)
                    {
                        MessageBox.Show($"El moderador se actualizó con éxito\nContraseña inicial: {contrasenaInicial}", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show("El moderador se actualizó con éxito", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    // Navigation happens only on success. On a null result the form stays open
                    // with its data so the user can retry.
                    regionManager?.RequestNavigate("ContentRegion", ViewNames.ModeradoresView);
                }
                else
                {
                    MessageBox.Show("No se pudo actualizar el moderador", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception from building the DTOs or from the request also hides the progress
                // bar before reporting the error.
                eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);
                MessageBox.Show($"Error inesperado: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Called by Prism on each navigation to this view. IsNavigationTarget returns true, so the
        /// same instance can be reused, and this method rebuilds ModeradorOutput and SelectorHelper
        /// every time instead of keeping the previous form.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext is null)
            {
                MessageBox.Show("Error interno: Parámetros de navegación no válidos.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (roles is null || !roles.Any())
            {
                MessageBox.Show("No se encontraron roles disponibles para asignar al moderador.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // Si es una actualización
                if (navigationContext.Parameters.ContainsKey("Moderador"))
                {
                    Title = "Editando Moderador";
                    // The edit path depends on the caller passing a ModeradorOutput under the key
                    // "Moderador". The Id of that object later decides between PUT and POST.
                    ModeradorOutput = navigationContext.Parameters.GetValue<ModeradorOutput>("Moderador");
                    
                    if (ModeradorOutput is null)
                    {
                        MessageBox.Show("No se pudo cargar la información del moderador.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    
                    // Inicializar la lista de permisos si es null
                    if (ModeradorOutput.Permisos == null)
                    {
                        // Guarantees the Contains call below has a list to search, so a moderator
                        // without stored permissions shows every box unchecked.
                        ModeradorOutput.Permisos = new List<Rol>();
                    }
                    
                    // One entry per role in roles order, checked when the moderator already has
                    // that role. For example, with roles {A, B, C} and Permisos {B}, only B starts
                    // checked.
                    SelectorHelper = new ObservableCollection<HelpSelector>
                    (
                        from x in roles
                        select new HelpSelector
                        {
                            Display = x.ToString(),
                            Selected = ModeradorOutput.Permisos.Contains(x)
                        }
                    );
                }
                else
                {
                    // Creación de un nuevo moderador
                    Title = "Agregando Moderador";
                    // Id is not set here, so with its default of zero ExecuteGuardarCambios takes
                    // the POST path.
                    ModeradorOutput = new ModeradorOutput
                    {
                        Permisos = new List<Rol>()
                    };
                    
                    // Every role starts unchecked, so saving requires the user to tick at least
                    // one.
                    SelectorHelper = new ObservableCollection<HelpSelector>
                    (
                        from x in roles
                        select new HelpSelector
                        {
                            Display = x.ToString(),
                            Selected = false
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Se produjo un error al preparar los datos del moderador: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the initial password from a 57-character alphabet that leaves out I, O, l, 0 and
        /// 1. RandomNumberGenerator.GetInt32(57) picks an index from 0 to 56 for each position, so
        /// 12 characters gives 57^12 possible passwords. A length of 0 yields an empty string.
        /// </summary>
        private static string GenerarContrasenaInicial(int longitud)
        {
            const string caracteres = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789";
            var resultado = new char[longitud];
            for (int i = 0; i < longitud; i++)
            {
                resultado[i] = caracteres[RandomNumberGenerator.GetInt32(caracteres.Length)];
            }
            return new string(resultado);
        }

        /// <summary>
        /// Always true, so Prism reuses this instance instead of creating a new one per navigation.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        /// <summary>
        /// Nothing is cleared on leave. The next OnNavigatedTo overwrites the form state.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext) { }
    }
}
