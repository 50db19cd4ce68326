// Working replacement for the program's web API (the real one cannot be had here): the in-memory
// data, loaded from the seed file at start, and the projections into Mes.Domain's Output DTOs.
// Nothing is written back to disk.
using System.Text.Json;
using System.Text.Json.Serialization;
using Mes.Domain.Dto.Alumnos;
using Mes.Domain.Dto.Escuelas;
using Mes.Domain.Dto.Estados;
using Mes.Domain.Dto.Moderadores;
using Mes.Domain.Entities;
using Mes.Domain.Entities.Enums;

namespace MesApi;

public class ModeradorRow
{
    public int Id { get; set; }
    public string UserName { get; set; }
    public string PassHash { get; set; }
    public string Nombre { get; set; }
    public string Email { get; set; }
    public string Celular { get; set; }
    public int EscuelaId { get; set; }
    public List<Rol> Permisos { get; set; } = new();
    public bool PrimeraVez { get; set; }
    public Estatus Estatus { get; set; }
}

public class CiudadRow { public int Id { get; set; } public string Ciudad { get; set; } public int EstadoId { get; set; } }

public class GrupoRow
{
    public int Id { get; set; }
    public string NombreGrupo { get; set; }
    public string Turno { get; set; }
    public string Nivel { get; set; }
    public int EscuelaId { get; set; }
}

public class ProfesorRow
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public string Apellidos { get; set; }
    public string Email { get; set; }
    public string Telefono { get; set; }
    public string Foto { get; set; }
    public TipoProfesor TipoProfesor { get; set; }
    public Estatus Estatus { get; set; }
    public int GrupoId { get; set; }
    public int EscuelaId { get; set; }
}

public class AlumnoRow
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public string Apellidos { get; set; }
    public string Alergias { get; set; }
    public string Observaciones { get; set; }
    public string Foto { get; set; }
    public DateTime? FechaNacimiento { get; set; }
    public Sexo Sexo { get; set; }
    public TipoSangre TipoSangre { get; set; }
    public bool Pagado { get; set; }
    public Estatus Estatus { get; set; }
    public int GrupoId { get; set; }
    public int EscuelaId { get; set; }
}

public class TutorRow
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public string Apellido { get; set; }
    public string Telefono { get; set; }
    public string Email { get; set; }
    public string Foto { get; set; }
    public TipoTutores TipoTutor { get; set; }
}

/// <summary>A student-guardian link (the AlumnosTutores records).</summary>
public class AlumnoTutorRow
{
    public int Id { get; set; }
    public int AlumnoId { get; set; }
    public int TutorId { get; set; }
    public TipoTutores TipoTutor { get; set; }
    public bool Restricciones { get; set; }
    public string Observaciones { get; set; }
}

/// <summary>A notification addressed to a school, a group or a student (exactly one of the ids is set).</summary>
public class NotificacionRow
{
    public string Subject { get; set; }
    public string Text { get; set; }
    public DateTime Fecha { get; set; }
    public int? EscuelaId { get; set; }
    public int? GrupoId { get; set; }
    public int? AlumnoId { get; set; }
}

public enum Persona { Alumno, Profesor }

/// <summary>An attendance record: who (student or teacher id), entry or exit, when (UTC).</summary>
public class RegistroRow
{
    public int PersonaId { get; set; }
    public Persona Persona { get; set; }
    public AccionRegistro Accion { get; set; }
    public DateTime Fecha { get; set; }
}

/// <summary>Everything the API knows; the seed file is this class in JSON (camelCase, enums by name or number).</summary>
public class Store
{
    public List<ModeradorRow> Moderadores { get; set; } = new();
    public List<EstadoOutput> Estados { get; set; } = new();
    public List<CiudadRow> Ciudades { get; set; } = new();
    public List<EscuelasOutPut> Escuelas { get; set; } = new();
    public List<GrupoRow> Grupos { get; set; } = new();
    public List<ProfesorRow> Profesores { get; set; } = new();
    public List<AlumnoRow> Alumnos { get; set; } = new();
    public List<TutorRow> Tutores { get; set; } = new();
    public List<AlumnoTutorRow> AlumnosTutores { get; set; } = new();
    public List<Credencial> Credenciales { get; set; } = new();
    public List<NotificacionRow> Notificaciones { get; set; } = new();
    public List<RegistroRow> Registros { get; set; } = new();

    // Issued tokens (token -> moderator id) and uploaded photos (number -> bytes).
    [JsonIgnore] public Dictionary<string, int> Tokens { get; } = new();
    [JsonIgnore] public Dictionary<int, byte[]> Fotos { get; } = new();

    public static Store Load(string path)
    {
        var options = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };
        return JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options)
               ?? throw new InvalidDataException($"Empty seed file {path}");
    }

    public static int NextId<T>(List<T> rows, Func<T, int> id) => rows.Count == 0 ? 1 : rows.Max(id) + 1;

    // ---- projections into the wire DTOs. Nested students and guardians carry their own lists down to
    // `depth` levels (no reference cycles): 3 is enough for the profile hops the screens offer,
    // student -> guardian -> student and guardian -> student -> guardian.

    public ModeradorOutput Out(ModeradorRow m) => new()
    {
        Id = m.Id, Nombre = m.Nombre, Email = m.Email, Celular = m.Celular,
        EscuelaId = m.EscuelaId, Permisos = m.Permisos.ToList(), PrimeraVez = m.PrimeraVez
    };

    public CiudadOutput Out(CiudadRow c) => new()
    {
        Id = c.Id, Ciudad = c.Ciudad, Estado = Estados.FirstOrDefault(e => e.Id == c.EstadoId)
    };

    public static GruposOutputDto Out(GrupoRow g) => g is null ? null : new()
    {
        Id = g.Id, NombreGrupo = g.NombreGrupo, Turno = g.Turno, Nivel = g.Nivel
    };

    public ProfesoresOutput Out(ProfesorRow p) => new()
    {
        Id = p.Id, Nombre = p.Nombre, Apellidos = p.Apellidos, Email = p.Email, Telefono = p.Telefono, Foto = p.Foto,
        TipoProfesor = p.TipoProfesor, Estatus = p.Estatus, GruposEscuelas = Out(Grupos.FirstOrDefault(g => g.Id == p.GrupoId))
    };

    public AlumnosOutput Out(AlumnoRow a, int depth = 3) => new()
    {
        Id = a.Id, Nombre = a.Nombre, Apellidos = a.Apellidos, Alergias = a.Alergias, Observaciones = a.Observaciones,
        Foto = a.Foto, FechaNacimiento = a.FechaNacimiento, Sexo = a.Sexo, TipoSangre = a.TipoSangre, Pagado = a.Pagado,
        Grupo = Out(Grupos.FirstOrDefault(g => g.Id == a.GrupoId)),
        Escuela = Escuelas.FirstOrDefault(e => e.Id == a.EscuelaId),
        // A student's guardians carry the type stored on their link to this student.
        Tutores = depth > 0
            ? AlumnosTutores.Where(l => l.AlumnoId == a.Id).Select(l => (l, t: Tutores.FirstOrDefault(t => t.Id == l.TutorId)))
                .Where(x => x.t != null).Select(x => Out(x.t, depth - 1, x.l.TipoTutor)).ToList()
            : null
    };

    public TutorOutPut Out(TutorRow t, int depth = 3, TipoTutores? tipoTutor = null) => new()
    {
        Id = t.Id, Nombre = t.Nombre, Apellido = t.Apellido, Telefono = t.Telefono, Email = t.Email, Foto = t.Foto,
        TipoTutor = tipoTutor ?? t.TipoTutor,
        Alumnos = depth > 0 ? AlumnosDe(t).Select(a => Out(a, depth - 1)).ToList() : null
    };

    public IEnumerable<AlumnoRow> AlumnosDe(TutorRow t) =>
        AlumnosTutores.Where(l => l.TutorId == t.Id).Select(l => Alumnos.FirstOrDefault(a => a.Id == l.AlumnoId)).Where(a => a != null);
}
