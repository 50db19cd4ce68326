/*
 * Enumerations shared by the DTOs and the screens. Each value is an int counted from 0 in
 * declaration order, so reordering the members changes what a stored number means.
 */
namespace Mes.Domain.Entities.Enums
{
    /// <summary>
    /// Ninguno is 0, the value of a Rol that was never set.
    /// </summary>
    public enum Rol { Ninguno, Administrador, Director, Web }

    /// <summary>
    /// Activo is 0, so an Estatus that was never set reads as Activo.
    /// </summary>
    public enum Estatus { Activo, Inactivo, Pendiente }

    public enum Sexo { MASCULINO, FEMENINO }

    public enum TipoSangre { NO_SABE, O_POSITIVO, O_NEGATIVO, A_POSITIVO, A_NEGATIVO, B_POSITIVO, B_NEGATIVO, AB_POSITIVO, AB_NEGATIVO }

    public enum TipoProfesor { TITULAR, AUXILIAR, DIRECTIVO }

    public enum TipoTutores { PADRE, MADRE, TUTOR, FAMILIAR }

    public enum TiposReportes { LLEGADAS_ALUMNOS, SALIDAS_ALUMNOS, LLEGADAS_PROFESORES, SALIDAS_PROFESORES }

    public enum AccionRegistro { ENTRADA, SALIDA }

    /// <summary>
    /// The parsers turn back a name given by Enum.GetNames, as the screens' combo boxes hold them.
    /// </summary>
    public static class TipoSangreExtensions
    {
        /// <summary>
        /// Enum.Parse is case-sensitive here and throws ArgumentException for text that names no
        /// member, such as "o_positivo"; null throws ArgumentNullException.
        /// </summary>
        public static TipoSangre ParseTipoSangre(this string value) => Enum.Parse<TipoSangre>(value);
    }

    public static class SexoExtensions
    {
        public static Sexo ParseSexo(this string value) => Enum.Parse<Sexo>(value);
    }

    public static class TipoTutoresExtensions
    {
        public static TipoTutores ParseTipoTutor(this string value) => Enum.Parse<TipoTutores>(value);
    }

    public static class TipoProfesorExtensions
    {
        public static TipoProfesor ParseTipoProfesor(this string value) => Enum.Parse<TipoProfesor>(value);
    }
}
