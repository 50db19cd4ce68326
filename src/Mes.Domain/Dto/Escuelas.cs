/*
 * Data shapes exchanged with the API for schools, their groups and their teachers. Output types
 * come back, Insert types create a record, and Update types carry every field of an existing
 * record named by Id. Estatus appears only in the outputs and the update types, so a new school or
 * teacher is sent without one.
 */
using Mes.Domain.Entities.Enums;

namespace Mes.Domain.Dto.Escuelas
{
    public class EscuelasOutPut
    {
        public int Id { get; set; }
        public string ClaveEscuela { get; set; }
        public string NombreEscuela { get; set; }
        public string DireccionEscuela { get; set; }
        public string TelefonoEscuela { get; set; }
        public string EmailEscuela { get; set; }
        public string UrlEscuela { get; set; }
        /// <summary>
        /// Holds only the city's id, not a CiudadOutput, so the city's name has to be looked up
        /// separately.
        /// </summary>
        public int CiudadId { get; set; }
        public Estatus Estatus { get; set; }
    }

    public class InsertEscuelasDto
    {
        public string ClaveEscuela { get; set; }
        public string NombreEscuela { get; set; }
        public string DireccionEscuela { get; set; }
        public string TelefonoEscuela { get; set; }
        public string EmailEscuela { get; set; }
        public string UrlEscuela { get; set; }
        public int CiudadId { get; set; }
        public int AgregadoPor { get; set; }
    }

    public class UpdateEscuelaDto
    {
        public int Id { get; set; }
        public string ClaveEscuela { get; set; }
        public string NombreEscuela { get; set; }
        public string DireccionEscuela { get; set; }
        public string TelefonoEscuela { get; set; }
        public string EmailEscuela { get; set; }
        public string UrlEscuela { get; set; }
        public int CiudadId { get; set; }
        public Estatus Estatus { get; set; }
        public int ModificadoPor { get; set; }
    }

    /// <summary>
    /// Only Nivel is declared nullable here; the insert and update types declare it as a plain
    /// string.
    /// </summary>
    public class GruposOutputDto
    {
        public int Id { get; set; }
        public string NombreGrupo { get; set; }
        /// <summary>
        /// Turno is free text rather than an enum, so any value is accepted by the type.
        /// </summary>
        public string Turno { get; set; }
        public string? Nivel { get; set; }
    }

    public class InsertGrupoEscuela
    {
        public string NombreGrupo { get; set; }
        public string Turno { get; set; }
        public string Nivel { get; set; }
        public int EscuelaId { get; set; }
        public int AgregadoPor { get; set; }
    }

    public class UpdateGruposDto
    {
        public int Id { get; set; }
        public string NombreGrupo { get; set; }
        public string Turno { get; set; }
        public string Nivel { get; set; }
        public int EscuelaId { get; set; }
        public int ModificadoPor { get; set; }
    }

    public class ProfesoresOutput
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Email { get; set; }
        public string Telefono { get; set; }
        public string Foto { get; set; }
        public TipoProfesor TipoProfesor { get; set; }
        public Estatus Estatus { get; set; }
        /// <summary>
        /// The teacher's single group; the insert and update types name it by GruposEscuelasId.
        /// </summary>
        public GruposOutputDto GruposEscuelas { get; set; }
    }

    public class InsertProfesorDto
    {
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
        public TipoProfesor TipoProfesor { get; set; }
        /// <summary>
        /// GruposEscuelasId and EscuelasId have plural names, but each holds a single id.
        /// </summary>
        public int GruposEscuelasId { get; set; }
        public int EscuelasId { get; set; }
        public int AgregadoPor { get; set; }
    }

    public class UpdateProfesorDto
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
        public TipoProfesor TipoProfesor { get; set; }
        public Estatus Estatus { get; set; }
        public int GruposEscuelasId { get; set; }
        public int EscuelasId { get; set; }
        public int ModificadoPor { get; set; }
    }
}
