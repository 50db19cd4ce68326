/*
 * A Prism view model for a WPF reports screen that loads student or teacher attendance records for
 * a date range and lets the user narrow them by group or by shift. The user picks a report type as
 * a string, which is parsed into the enum. The consult command then checks that a type was picked,
 * turns the progress bar on through the event aggregator and clears earlier results and filters.
 * It posts the school id from the session and the two dates, then fills one result list and its
 * filter options. Each fetched list is also kept as a backup, and every group or shift filter
 * rebuilds the visible list from that backup. Navigating to the view resets the selection and the
 * results.
 */
using JalraTor.Core.Helpers;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Mes.Domain.Dto.Reportes;
using Mes.Domain.Entities.Enums;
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

namespace JalraTor.Modules.Main.ViewModels
{
    /// <summary>
    /// Prism calls OnNavigatedTo on each arrival. Because IsNavigationTarget returns true, the
    /// region reuses this instance, so fields not reset there, such as the two dates, keep their
    /// values between visits.
    /// </summary>
    public class ReportesViewModel : BindableBase, INavigationAware
    {
        private readonly IRequestor requestor;
        private readonly DesktopSession session;
        private readonly IEventAggregator eventAggregator;
        private DateTime fechaInicio;
        private DateTime fechaFinal;
        /// <summary>
        /// All enum values, read once in the constructor only to build the strings shown in
        /// ObsTiposReportes.
        /// </summary>
        private TiposReportes[] tiposReportes;
        private ObservableCollection<string> obsTiposReportes;
        /// <summary>
        /// Changed only by the SelectedReporte setter when it gets a non-null value, and by
        /// OnNavigatedTo. ExecuteConsultarReporte switches on this field, not on the string.
        /// </summary>
        private TiposReportes selectedTipoReporte;
        private string selectedReporte;
        private Visibility alumnosVisibility;
        private Visibility profesoresVisibility;

        #region Alumnos
        /// <summary>
        /// Full result of the last student query, left unfiltered, so each filter change starts
        /// from every record. It stays null until the first student report is consulted.
        /// </summary>
        private List<RegistroAlumnoOut> registroAlumnoOutsBackup;
        private ObservableCollection<RegistroAlumnoOut> listaReporteAlumnos;
        /// <summary>
        /// Filter options built from the records in the backup, one per distinct GrupoId.
        /// </summary>
        private ObservableCollection<HelpSelector> gruposAlumnos;
        private HelpSelector filterGrupoAlumnoSelected;
        private ObservableCollection<HelpSelector> turnosAlumnos;
        private HelpSelector filterTurnoAlumnoSelected;
        #endregion

        #region Profesores
        /// <summary>
        /// Full result of the last teacher query, used the same way as the student backup.
        /// </summary>
        private List<RegistroProfesorOut> registroProfesorOutsBackup;
        private ObservableCollection<RegistroProfesorOut> listaReporteProfesores;
        private ObservableCollection<HelpSelector> gruposProfesores;
        private HelpSelector filterGruposProfesoresSelected;
        private ObservableCollection<HelpSelector> turnosProfesores;
        private HelpSelector filterTurnoProfesoresSelected;
        #endregion

        public DateTime FechaInicio
        {
            get { return fechaInicio; }
            set
            {
                // DateTime.MinValue is stored unchanged. Any other value is cut to its date, so
                // together with FechaFinal the range covers whole days at both ends.
                if (value != DateTime.MinValue)
                {
                    value = value.Date; // Establece la hora a medianoche
                }
                SetProperty(ref fechaInicio, value);
            }
        }

        public DateTime FechaFinal
        {
            get { return fechaFinal; }
            set
            {
                // Same MinValue exception as FechaInicio.
                if (value != DateTime.MinValue)
                {
                    // Example: a pick of 2024-03-10 14:30 becomes 2024-03-10 23:59:59.9999999, so
                    // the range takes in the whole final day.
                    value = value.Date.AddDays(1).AddTicks(-1); // Establece la hora un instante antes del día siguiente
                }
                SetProperty(ref fechaFinal, value);
            }
        }

        public ObservableCollection<string> ObsTiposReportes
        {
            get { return obsTiposReportes; }
            set { SetProperty(ref obsTiposReportes, value); }
        }

        /// <summary>
        /// The strings come from enum ToString names, so Enum.Parse turns them back into the same
        /// value.
        /// </summary>
        public string SelectedReporte
        {
            get { return selectedReporte; }
            set
            {
                SetProperty(ref selectedReporte, value);
                // A null selection leaves selectedTipoReporte at its last value. OnNavigatedTo
                // therefore sets the field itself before clearing this property.
                if (value != null)
                    selectedTipoReporte = Enum.Parse<TiposReportes>(value);
            }
        }

        /// <summary>
        /// Showing one panel hides the other.
        /// </summary>
        public Visibility AlumnosVisibility
        {
            get { return alumnosVisibility; }
            set
            {
                // Setting Visible collapses the teacher panel through its property, so the view is
                // notified. The nested call sets Collapsed, which is not Visible, so it does not
                // call back here.
                if (value == Visibility.Visible)
                    ProfesoresVisibility = Visibility.Collapsed;

                SetProperty(ref alumnosVisibility, value);
            }
        }

        public Visibility ProfesoresVisibility
        {
            get { return profesoresVisibility; }
            set
            {
                if (value == Visibility.Visible)
                    AlumnosVisibility = Visibility.Collapsed;

                SetProperty(ref profesoresVisibility, value);
            }
        }

        #region Alumnos
        public ObservableCollection<RegistroAlumnoOut> ListaReporteAlumnos
        {
            get { return listaReporteAlumnos; }
            set { SetProperty(ref listaReporteAlumnos, value); }
        }

        public ObservableCollection<HelpSelector> GruposAlumnos
        {
            get { return gruposAlumnos; }
            set { SetProperty(ref gruposAlumnos, value); }
        }

        /// <summary>
        /// Picking a group replaces the student list with the backup records whose GrupoId equals
        /// the option's Id. Example: 10 records with 4 in group 3 show 4 rows.
        /// </summary>
        public HelpSelector FilterGrupoAlumnoSelected
        {
            get { return filterGrupoAlumnoSelected; }
            set
            {
                if (value is not null)
                {
                    ListaReporteAlumnos = new ObservableCollection<RegistroAlumnoOut>(registroAlumnoOutsBackup.Where(x => x.GrupoId == value.Id));
                    // Clears the shift selection through its property. A null value only stores
                    // null there, so the group-filtered list stays as it is. A later shift pick
                    // filters the full backup again, not these 4 rows.
                    FilterTurnoAlumnoSelected = null;
                }

                // Setting null here does not restore the full list. Only a new consult or another
                // filter choice changes the rows.
                SetProperty(ref filterGrupoAlumnoSelected, value);
            }
        }

        public ObservableCollection<HelpSelector> TurnosAlumnos
        {
            get { return turnosAlumnos; }
            set { SetProperty(ref turnosAlumnos, value); }
        }

        /// <summary>
        /// Shift options carry only Display, so the match compares each record's Turno string with
        /// that text.
        /// </summary>
        public HelpSelector FilterTurnoAlumnoSelected
        {
            get { return filterTurnoAlumnoSelected; }
            set
            {
                if (value is not null)
                {
                    ListaReporteAlumnos = new ObservableCollection<RegistroAlumnoOut>(registroAlumnoOutsBackup.Where(x => x.Turno == value.Display));
                    // Clears the group selection without changing the shift-filtered list, as the
                    // group setter does the other way round.
                    FilterGrupoAlumnoSelected = null;
                }

                SetProperty(ref filterTurnoAlumnoSelected, value);
            }
        }
        #endregion

        #region Profesores
        public ObservableCollection<RegistroProfesorOut> ListaReporteProfesores
        {
            get { return listaReporteProfesores; }
            set { SetProperty(ref listaReporteProfesores, value); }
        }

        public ObservableCollection<HelpSelector> GruposProfesores
        {
            get { return gruposProfesores; }
            set { SetProperty(ref gruposProfesores, value); }
        }

        /// <summary>
        /// Same as the student group filter, applied to the teacher backup and list.
        /// </summary>
        public HelpSelector FilterGruposProfesoresSelected
        {
            get { return filterGruposProfesoresSelected; }
            set
            {
                if (value is not null)
                {
                    ListaReporteProfesores = new ObservableCollection<RegistroProfesorOut>(registroProfesorOutsBackup.Where(x => x.GrupoId == value.Id));
                    FilterTurnoProfesoresSelected = null;
                }

                SetProperty(ref filterGruposProfesoresSelected, value);
            }
        }

        public ObservableCollection<HelpSelector> TurnosProfesores
        {
            get { return turnosProfesores; }
            set { SetProperty(ref turnosProfesores, value); }
        }

        /// <summary>
        /// Same as the student shift filter, applied to the teacher records.
        /// </summary>
        public HelpSelector FilterTurnoProfesoresSelected
        {
            get { return filterTurnoProfesoresSelected; }
            set
            {
                if (value is not null)
                {
                    ListaReporteProfesores = new ObservableCollection<RegistroProfesorOut>(registroProfesorOutsBackup.Where(x => x.Turno == value.Display));
                    FilterGruposProfesoresSelected = null;
                }

                SetProperty(ref filterTurnoProfesoresSelected, value);
            }
        }
        #endregion

        /// <summary>
        /// Fields are set directly, so no change notifications are raised while the view model is
        /// built. fechaFinal uses the same end-of-day formula as its setter. Both result
        /// collections start empty and non-null, because ClearState calls Clear on them.
        /// </summary>
        public ReportesViewModel(IRequestor requestor, DesktopSession session, IEventAggregator eventAggregator)
        {
            // fechainicio = Ahora - 1 día
            fechaInicio = DateTime.Now.Date.AddDays(-1);
            fechaFinal = DateTime.Now.Date.AddDays(1).AddTicks(-1);
            alumnosVisibility = Visibility.Collapsed;
            profesoresVisibility = Visibility.Collapsed;
            listaReporteAlumnos = new();
            listaReporteProfesores = new();
            tiposReportes = Enum.GetValues<TiposReportes>();
            ObsTiposReportes = new ObservableCollection<string>(tiposReportes.Select(x => x.ToString()));
            this.requestor = requestor;
            this.session = session;
            this.eventAggregator = eventAggregator;
        }

        #region Commands
        private DelegateCommand _consultarReporte;
        /// <summary>
        /// Created on first access and reused afterwards. No CanExecute is given, so the command is
        /// always enabled.
        /// </summary>
        public DelegateCommand ConsultarReporte => _consultarReporte ?? (_consultarReporte = new DelegateCommand(ExecuteConsultarReporte));


        /// <summary>
        /// Returns void because DelegateCommand takes an Action. The work after each await
        /// continues inside this method, and the progress bar is switched off at its end.
        /// </summary>
        private async void ExecuteConsultarReporte()
        {
            // The check comes before the progress bar is turned on, so this early return never
            // leaves the bar shown.
            if (string.IsNullOrWhiteSpace(SelectedReporte))
            {
                MessageBox.Show("Es necesario seleccionar un tipo de reporte");
                return;
            }

            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(true);

            // Empties both lists, hides both panels and drops all four filter selections, so
            // results of the previous report type are gone before new data arrives.
            ClearState();

            // The action (arrival or departure) is added per case below. The dates are sent as
            // stored, already cut to day boundaries.
            var registrosRequestDto = new RegistrosRequestDto()
            {
                EscuelaId = session.EscuelaId,
                Inicio = FechaInicio,
                Final = FechaFinal,
            };

            // Arrival and departure reports for the same group of people differ only in Accion.
            // For a value not covered by a case, nothing is loaded, both panels stay collapsed and
            // the progress bar is still turned off.
            switch (selectedTipoReporte)
            {
                case TiposReportes.LLEGADAS_ALUMNOS:
                    registrosRequestDto.Accion = AccionRegistro.ENTRADA;

                    // A null response becomes an empty list, so the ForEach and the option lists
                    // below work with zero records. Times are converted to local time on the
                    // backup before the visible list is built.
                    registroAlumnoOutsBackup = await requestor.SendRequest<List<RegistroAlumnoOut>>(Method.Post, "api/Reportes/RegistrosAlumnos", registrosRequestDto) ?? new List<RegistroAlumnoOut>();
                    registroAlumnoOutsBackup.ForEach(x => x.UtcToLocalTime());
                    ListaReporteAlumnos = new ObservableCollection<RegistroAlumnoOut>(registroAlumnoOutsBackup);
                    var selectorGruposAlumnoEntrada = registroAlumnoOutsBackup.Select(x => new HelpSelector { Id = x.GrupoId, Display = x.Grupo });
                    // DistinctBy keeps the first record's Grupo name for each Id. Example: records
                    // with GrupoId 1, 1 and 2 give two options.
                    GruposAlumnos = new ObservableCollection<HelpSelector>(selectorGruposAlumnoEntrada.DistinctBy(x => x.Id));
                    var selectorTurnosAlumnosEntrada = registroAlumnoOutsBackup.Select(x => new HelpSelector { Display = x.Turno });
                    // Shift options are distinct by name only and leave Id at its default.
                    TurnosAlumnos = new ObservableCollection<HelpSelector>(selectorTurnosAlumnosEntrada.DistinctBy(x => x.Display));
                    // The panel is shown only after its list and options are filled. This also
                    // collapses the teacher panel.
                    AlumnosVisibility = Visibility.Visible;
                    break;
                case TiposReportes.SALIDAS_ALUMNOS:
                    registrosRequestDto.Accion = AccionRegistro.SALIDA;

                    registroAlumnoOutsBackup = await requestor.SendRequest<List<RegistroAlumnoOut>>(Method.Post, "api/Reportes/RegistrosAlumnos", registrosRequestDto) ?? new List<RegistroAlumnoOut>();
                    registroAlumnoOutsBackup.ForEach(x => x.UtcToLocalTime());
                    ListaReporteAlumnos = new ObservableCollection<RegistroAlumnoOut>(registroAlumnoOutsBackup);
                    var selectorGruposAlumnosSalida = registroAlumnoOutsBackup.Select(x => new HelpSelector { Id = x.GrupoId, Display = x.Grupo });
                    GruposAlumnos = new ObservableCollection<HelpSelector>(selectorGruposAlumnosSalida.DistinctBy(x => x.Id));
                    var selectorTurnosAlumnosSalida = registroAlumnoOutsBackup.Select(x => new HelpSelector { Display = x.Turno });
                    TurnosAlumnos = new ObservableCollection<HelpSelector>(selectorTurnosAlumnosSalida.DistinctBy(x => x.Display));
                    AlumnosVisibility = Visibility.Visible;
                    break;
                case TiposReportes.LLEGADAS_PROFESORES:
                    registrosRequestDto.Accion = AccionRegistro.ENTRADA;

                    // Teacher reports post to their own endpoint with the same request body and
                    // fill the teacher fields in the same order as the student cases.
                    registroProfesorOutsBackup = await requestor.SendRequest<List<RegistroProfesorOut>>(Method.Post, "api/Reportes/RegistrosProfesores", registrosRequestDto) ?? new List<RegistroProfesorOut>();
                    registroProfesorOutsBackup.ForEach(x => x.UtcToLocalTime());
                    ListaReporteProfesores = new ObservableCollection<RegistroProfesorOut>(registroProfesorOutsBackup);
                    var selectorGruposProfesoresEntrada = registroProfesorOutsBackup.Select(x => new HelpSelector { Id = x.GrupoId, Display = x.Grupo });
                    GruposProfesores = new ObservableCollection<HelpSelector>(selectorGruposProfesoresEntrada.DistinctBy(x => x.Id));
                    var selectorTurnosProfesoresEntrada = registroProfesorOutsBackup.Select(x => new HelpSelector { Display = x.Turno });
                    TurnosProfesores = new ObservableCollection<HelpSelector>(selectorTurnosProfesoresEntrada.DistinctBy(x => x.Display));
                    ProfesoresVisibility = Visibility.Visible;
                    break;
                case TiposReportes.SALIDAS_PROFESORES:
                    registrosRequestDto.Accion = AccionRegistro.SALIDA;

                    registroProfesorOutsBackup = await requestor.SendRequest<List<RegistroProfesorOut>>(Method.Post, "api/Reportes/RegistrosProfesores", registrosRequestDto) ?? new List<RegistroProfesorOut>();
                    registroProfesorOutsBackup.ForEach(x => x.UtcToLocalTime());
                    ListaReporteProfesores = new ObservableCollection<RegistroProfesorOut>(registroProfesorOutsBackup);
                    var selectorGruposProfesoresSalida = registroProfesorOutsBackup.Select(x => new HelpSelector { Id = x.GrupoId, Display = x.Grupo });
                    GruposProfesores = new ObservableCollection<HelpSelector>(selectorGruposProfesoresSalida.DistinctBy(x => x.Id));
                    var selectorTurnosProfesoresSalida = registroProfesorOutsBackup.Select(x => new HelpSelector { Display = x.Turno });
                    TurnosProfesores = new ObservableCollection<HelpSelector>(selectorTurnosProfesoresSalida.DistinctBy(x => x.Display));
                    ProfesoresVisibility = Visibility.Visible;
                    break;
            }

            // Reached after every case, including the one that loads nothing.
            eventAggregator.GetEvent<RequestProgressBarEvent>().Publish(false);
        }
        #endregion

        #region INavigationAware
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Resets to the first enum value and clears the selected text through the property, so
            // the combo box shows no selection and consulting asks for a report type again.
            selectedTipoReporte = TiposReportes.LLEGADAS_ALUMNOS;
            SelectedReporte = null;
            ClearState();
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance instead of creating a new one for each
        /// navigation.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Nothing is saved or cleared on leaving. Clearing happens on the next arrival.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext) { }
        #endregion

        /// <summary>
        /// Clears the current collections in place rather than replacing them, then hides both
        /// panels. Each filter is set to null afterwards; null setters only store the value, so the
        /// emptied lists stay empty.
        /// </summary>
        private void ClearState()
        {
            ListaReporteAlumnos.Clear();
            ListaReporteProfesores.Clear();
            AlumnosVisibility = Visibility.Collapsed;
            ProfesoresVisibility = Visibility.Collapsed;
            FilterGrupoAlumnoSelected = null;
            FilterTurnoAlumnoSelected = null;
            FilterGruposProfesoresSelected = null;
            FilterTurnoProfesoresSelected = null;
        }
    }
}
