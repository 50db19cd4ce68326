using System.IO;

namespace JalraTor.Core
{
    /// <summary>
    /// Navigation names of the views. Views are registered for navigation under their class name,
    /// so each value is that name.
    /// </summary>
    public static class ViewNames
    {
        public const string AlumnosView = "Alumnos";
        public const string BusquedaTutorView = "BusquedaTutor";
        public const string CiudadesView = "Ciudades";
        public const string ConfiguracionView = "Configuration";
        public const string ConfigurationMenuView = "ConfigurationMenu";
        public const string EscuelaMenuView = "EscuelaMenu";
        public const string EscuelaView = "Escuela";
        public const string EscuelasView = "Escuelas";
        public const string EstadoView = "Estado";
        public const string GruposView = "Grupos";
        public const string HomeView = "Home";
        public const string IUAlumnoView = "IUAlumno";
        public const string IUCiudadView = "IUCiudad";
        public const string IUEscuelaView = "IUEscuela";
        public const string IUEstadoView = "IUEstado";
        public const string IUGrupoView = "IUGrupo";
        public const string IUModeradorView = "IUModerador";
        public const string IUProfesorView = "IUProfesor";
        public const string MainMenuView = "MainMenu";
        public const string ModeradoresView = "Moderadores";
        public const string NotificacionesView = "Notificaciones";
        public const string PerfilAlumnoView = "PerfilAlumno";
        public const string PerfilTutorView = "PerfilTutor";
        public const string ProfesoresView = "Profesores";
        public const string ReportesView = "Reportes";
        public const string TutoresView = "Tutores";
    }

    public static class RegionNames
    {
        public const string ContentRegion = "ContentRegion";
        public const string MenuRegion = "MenuRegion";
    }

    /// <summary>
    /// Addresses the program talks to, read from the environment so that none is fixed in the code.
    /// </summary>
    public static class MESConstants
    {
        public static string ApiBaseUrl =>
            Environment.GetEnvironmentVariable("JALRATOR_API_URL") ?? "http://localhost:5080/";

        /// <summary>
        /// Where Velopack looks for releases; by default the Releases folder beside the program.
        /// </summary>
        public static string DesktopUpdatesUrl =>
            Environment.GetEnvironmentVariable("JALRATOR_UPDATES_URL") ?? Path.Combine(AppContext.BaseDirectory, "Releases");
    }
}
