/*
 * Data shapes exchanged with the API for students, their tutors and the link between a student and
 * a tutor. The Output types are what comes back, and the Insert and Update types are what is sent.
 * An Update type names its record by Id, while an Insert type has no Id. The link types hold what
 * belongs to one student-tutor pair rather than to either person.
 */
using Mes.Domain.Dto.Escuelas;
using Mes.Domain.Entities.Enums;

namespace Mes.Domain.Dto.Alumnos
{
    public class AlumnosOutput
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Alergias { get; set; }
        public string Observaciones { get; set; }
        public string Foto { get; set; }
        /// <summary>
        /// Nullable here and in UpdateAlumnoDto, unlike InsertAlumnoDto, so a student without a
        /// birth date can be returned or sent on update.
        /// </summary>
        public DateTime? FechaNacimiento { get; set; }
        public Sexo Sexo { get; set; }
        public TipoSangre TipoSangre { get; set; }
        public bool Pagado { get; set; }
        public GruposOutputDto Grupo { get; set; }
        public EscuelasOutPut Escuela { get; set; }
        /// <summary>
        /// TutorOutPut.Alumnos points back to students, so a student and its tutors can form a
        /// cycle when both lists are filled.
        /// </summary>
        public List<TutorOutPut> Tutores { get; set; }
    }

    public class TutorOutPut
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
        public string Foto { get; set; }
        /// <summary>
        /// Called TipoTutor here and in UpdateTutorDto but TipoTutores in InsertTutoresDto; keep
        /// each spelling when mapping between them.
        /// </summary>
        public TipoTutores TipoTutor { get; set; }
        public List<AlumnosOutput> Alumnos { get; set; }
    }

    public class UpsrtFotoDto
    {
        public int Id { get; set; }
        public string Base64String { get; set; }
    }

    public class InsertAlumnoDto
    {
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Alergias { get; set; }
        public string Observaciones { get; set; }
        public DateTime FechaNacimiento { get; set; }
        public Sexo Sexo { get; set; }
        public TipoSangre TipoSangre { get; set; }
        public int GrupoId { get; set; }
        public int EscuelaId { get; set; }
        public int AgregadoPor { get; set; }
    }

    public class UpdateAlumnoDto
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Alergias { get; set; }
        public string Observaciones { get; set; }
        public DateTime? FechaNacimiento { get; set; }
        public Sexo Sexo { get; set; }
        public TipoSangre TipoSangre { get; set; }
        public int GrupoId { get; set; }
        public int EscuelaId { get; set; }
        /// <summary>
        /// Estatus and Pagado can only be set through an update; InsertAlumnoDto has neither field.
        /// </summary>
        public Estatus Estatus { get; set; }
        public bool Pagado { get; set; }
        public int ModificadoPor { get; set; }
    }

    public class InsertTutoresDto
    {
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
        public TipoTutores TipoTutores { get; set; }
        public int AgregadoPor { get; set; }
    }

    public class UpdateTutorDto
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
        public TipoTutores TipoTutor { get; set; }
        public int ModificadoPor { get; set; }
    }
}

namespace Mes.Domain.Dto.AlumnoTutor
{
    using Mes.Domain.Dto.Alumnos;

    public class RegistrarAlumnoTutorDto
    {
        public int TutorId { get; set; }
        public int AlumnoId { get; set; }
        public TipoTutores TipoTutor { get; set; }
        public int AgregadoPor { get; set; }
    }

    public class AlumnoTutorOutput
    {
        public int Id { get; set; }
        public AlumnosOutput Alumno { get; set; }
        public TutorOutPut Tutor { get; set; }
        /// <summary>
        /// Restricciones and Observaciones belong to the link, not to the student or the tutor, and
        /// RestriccionesAlumnoTutor changes them by the link's Id.
        /// </summary>
        public bool Restricciones { get; set; }
        public string Observaciones { get; set; }
    }

    public class RestriccionesAlumnoTutor
    {
        /// <summary>
        /// The link's own id, the same as AlumnoTutorOutput.Id, not a student or tutor id.
        /// </summary>
        public int Id { get; set; }
        public bool Restricciones { get; set; }
        public string Observaciones { get; set; }
        public int ModificadoPor { get; set; }
    }
}
