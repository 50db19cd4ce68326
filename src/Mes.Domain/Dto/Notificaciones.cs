/*
 * Data shapes for notifications sent to a school and for attendance reports. RegistrosRequestDto
 * asks for one school's records of one action between two times. The subclasses of RegistroOut
 * carry the answer, with RegistroAlumnoOut for students and RegistroProfesorOut for teachers.
 */
using Mes.Domain.Entities.Enums;

namespace Mes.Domain.Dto.Notificaciones
{
    /// <summary>
    /// A notification as the Notificaciones screen lists it.
    /// </summary>
    public class NotificacionesOutput
    {
        public string Subject { get; set; }
        public string Text { get; set; }
        public DateTime Fecha { get; set; }
    }
}

namespace Mes.Domain.Dto.Email
{
    public class EnviarEmailDto
    {
        public string Subject { get; set; }
        public string Text { get; set; }
        public int EscuelaId { get; set; }
        public int AgregadoPor { get; set; }
    }
}

namespace Mes.Domain.Dto.Reportes
{
    public class RegistrosRequestDto
    {
        public int EscuelaId { get; set; }
        public DateTime Inicio { get; set; }
        /// <summary>
        /// Inicio and Final bound the time range, and the request holds a single AccionRegistro, so
        /// entries and exits need separate requests.
        /// </summary>
        public DateTime Final { get; set; }
        public AccionRegistro Accion { get; set; }
    }

    /// <summary>
    /// One attendance record of a report; the API sends Fecha in UTC.
    /// </summary>
    public abstract class RegistroOut
    {
        public string Nombre { get; set; }
        public int GrupoId { get; set; }
        public string Grupo { get; set; }
        public string Turno { get; set; }
        public DateTime Fecha { get; set; }

        /// <summary>
        /// SpecifyKind relabels Fecha as UTC without shifting it, and ToLocalTime then converts it:
        /// 14:00 UTC on a UTC-6 machine becomes 08:00. A second call would shift the time again.
        /// </summary>
        public void UtcToLocalTime() => Fecha = DateTime.SpecifyKind(Fecha, DateTimeKind.Utc).ToLocalTime();
    }

    public class RegistroAlumnoOut : RegistroOut
    {
    }

    public class RegistroProfesorOut : RegistroOut
    {
    }
}
