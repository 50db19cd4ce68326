/*
 * Loads the notifications for the session's school into three lists: those addressed to the school
 * itself, to any of its groups, and to any of its students. OnNavigatedTo fetches them in that
 * order. It first looks up the school's groups and students to collect their IDs, which are sent
 * as repeated query parameters. A list the server returns as null, or whose ID list is empty,
 * becomes an empty collection, and any exception empties all three. A separate command opens a
 * modal window for sending to the school.
 */
using Mes.Domain.Dto.Notificaciones;
using Mes.Domain.Dto.Alumnos;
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
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using JalraTor.Modules.Main.Windows;

namespace JalraTor.Modules.Main.ViewModels
{
    /// <summary>
    /// Returning true from IsNavigationTarget lets Prism reuse this instance, and the three lists
    /// are reloaded on every navigation to the view.
    /// </summary>
    public class NotificacionesViewModel : BindableBase, INavigationAware
    {
    #region DI
        private readonly IRequestor requestor;
        private readonly DesktopSession session;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Only handed on to EnviarEscuelaWindow; no method here calls it.
        /// </summary>
        private readonly IEmailService service;
        #endregion

        // ---------------------------
        // Propiedades enlazadas a la UI
        // ---------------------------
        private ObservableCollection<NotificacionesOutput> notificacionesEscuela;
        public ObservableCollection<NotificacionesOutput> NotificacionesEscuela
        {
            get => notificacionesEscuela;
            set => SetProperty(ref notificacionesEscuela, value);
        }

        private ObservableCollection<NotificacionesOutput> notificacionesGrupo;
        public ObservableCollection<NotificacionesOutput> NotificacionesGrupo
        {
            get => notificacionesGrupo;
            set => SetProperty(ref notificacionesGrupo, value);
        }

        private ObservableCollection<NotificacionesOutput> notificacionesAlumno;
        public ObservableCollection<NotificacionesOutput> NotificacionesAlumno
        {
            get => notificacionesAlumno;
            set => SetProperty(ref notificacionesAlumno, value);
        }

        private List<int> grupos;
        public List<int> Grupos
        {
            get => grupos;
            set => SetProperty(ref grupos, value);
        }

        public NotificacionesViewModel(IRequestor requestor, DesktopSession session, IRegionManager regionManager, IEventAggregator eventAggregator, IEmailService service)
        {
            this.requestor = requestor;
            this.session = session;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.service = service;
        }
        private DelegateCommand _enviarEscuelaCmd;
        public DelegateCommand EnviarEscuelaCmd => _enviarEscuelaCmd ??= new DelegateCommand(ExecuteEnviarEscuelaCmd);

        /// <summary>
        /// ShowDialog blocks until the window closes; the window receives the same session,
        /// requestor and email service that this view model holds.
        /// </summary>
        private void ExecuteEnviarEscuelaCmd()
        {
            new Windows.EnviarEscuelaWindow(session, requestor, service).ShowDialog();
        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                // Raised inside the try so that the finally clears it on every exit, including the
                // early return for an invalid session and any exception.
                eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);
                // --- Validar sesión ---
                if (session == null || session.EscuelaId == 0)
                {
                    MessageBox.Show("Sesión inválida o no se ha seleccionado una escuela.");
                    return;
                }
                // --- 1) Notificaciones de escuela ---
                List<int> ids = new List<int> { session.EscuelaId };
                // With EscuelaId 7 this builds "ids=7", the same repeated-parameter shape used for
                // groups and students.
                string escuelaQuery = string.Join("&", ids.Select(id => $"ids={id}"));
                NotificacionesEscuela = await requestor.SendRequest<ObservableCollection<NotificacionesOutput>>(
                    Method.Get, $"api/Notificaciones/xEscuela?{escuelaQuery}");

                // A null response becomes an empty collection, so the bound list is empty rather
                // than null.
                if (NotificacionesEscuela == null)
                    NotificacionesEscuela = new ObservableCollection<NotificacionesOutput>();

                // ---------------------------
                // 2) Obtener Grupos de la Escuela
                // ---------------------------
                List<GruposOutputDto> grupos = await requestor.SendRequest<List<GruposOutputDto>>(
                    Method.Get, $"api/Escuelas/Grupos/xEscuela/{session.EscuelaId}");
                // A null response counts as no groups, which skips the group request below.
                if (grupos == null) grupos = new List<GruposOutputDto>();

                // Extraer sólo los IDs en una lista
                List<int> grupoIds = grupos.Select(x => x.Id).ToList();

                // The request is sent only when there is at least one group; group IDs 3 and 8
                // produce the query "idg=3&idg=8".
                if (grupoIds.Count > 0)
                {
                    // Armar los query params: idg=1&idg=2&...
                    string grupoQuery = string.Join("&", grupoIds.Select(id => $"idg={id}"));

                    // ---------------------------
                    // 3) Llamar a NotificacionesGrupo con varios idg
                    // ---------------------------
                    NotificacionesGrupo = await requestor.SendRequest<ObservableCollection<NotificacionesOutput>>(
                        Method.Get,
                        $"api/Notificaciones/xGrupo?{grupoQuery}"
                    );
                    if (NotificacionesGrupo == null)
                        NotificacionesGrupo = new ObservableCollection<NotificacionesOutput>();
                    
                }
                else
                {
                    // Si no hay grupos, ponemos lista vacía
                    NotificacionesGrupo = new ObservableCollection<NotificacionesOutput>();
                }
                // ---------------------------
                // 4) Obtener Alumnos de la Escuela
                // ---------------------------
                List<AlumnosOutput> alumnos = await requestor.SendRequest<List<AlumnosOutput>>(
                    Method.Get, $"api/Alumnos/xEscuela/{session.EscuelaId}"
                );
                // Same handling as for groups: a null student list means no student request is
                // made.
                if (alumnos == null) alumnos = new List<AlumnosOutput>();

                // Extraer sólo Ids
                List<int> alumnoIds = alumnos.Select(x => x.Id).ToList();

                // Student IDs 1, 2 and 5 give "ida=1&ida=2&ida=5"; with no students the list is
                // simply set empty.
                if (alumnoIds.Count > 0)
                {
                    // Query params: ida=1&ida=2&...
                    string alumnoQuery = string.Join("&", alumnoIds.Select(id => $"ida={id}"));

                    // ---------------------------
                    // 5) Llamar a NotificacionesAlumno con varios ida
                    // ---------------------------
                    NotificacionesAlumno = await requestor.SendRequest<ObservableCollection<NotificacionesOutput>>(
                        Method.Get,
                        $"api/Notificaciones/xAlumno?{alumnoQuery}"
                    );
                    if (NotificacionesAlumno == null)
                        NotificacionesAlumno = new ObservableCollection<NotificacionesOutput>();
                }
                else
                {
                    NotificacionesAlumno = new ObservableCollection<NotificacionesOutput>();
                }
            }
            catch (Exception ex)
            {
                // The requests run one after another, so a failure in a later request also
                // discards lists already loaded by earlier ones; all three are reset together to
                // avoid showing partial results.
                MessageBox.Show($"Ocurrió un error al cargar las notificaciones: {ex.Message}",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);

                // Limpia las colecciones en caso de excepción
                NotificacionesEscuela = new ObservableCollection<NotificacionesOutput>();
                NotificacionesGrupo = new ObservableCollection<NotificacionesOutput>();
                NotificacionesAlumno = new ObservableCollection<NotificacionesOutput>();
            } finally
            {
                // The null-conditional calls skip publishing if the aggregator or the event is
                // null.
                eventAggregator?.GetEvent<RequestProgressBarEvent>()?.Publish(false);
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
