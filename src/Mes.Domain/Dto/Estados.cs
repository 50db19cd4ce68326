/*
 * Data shapes for the catalogs of states and cities: EstadoOutput and CiudadOutput come back from
 * the API, and the Insert and Update types are sent to it.
 */
namespace Mes.Domain.Dto.Estados
{
    public class EstadoOutput
    {
        public int Id { get; set; }
        public string Estado { get; set; }
    }

    public class InsertEstadoDto
    {
        public string Estado { get; set; }
        public int AgregadoPor { get; set; }
    }

    public class UpdateEstadoDto
    {
        public int Id { get; set; }
        public string Estado { get; set; }
        public int ModificadoPor { get; set; }
    }

    public class CiudadOutput
    {
        public int Id { get; set; }
        public string Ciudad { get; set; }
        /// <summary>
        /// A city carries its whole state, while the insert and update types send only EstadoId.
        /// </summary>
        public EstadoOutput Estado { get; set; }
    }

    public class InsertCiudadDto
    {
        public string Ciudad { get; set; }
        public int EstadoId { get; set; }
        public int AgregadoPor { get; set; }
    }

    public class UpdateCiudadDto
    {
        public int Id { get; set; }
        /// <summary>
        /// The update sends the city's name as Nombre, whereas InsertCiudadDto and CiudadOutput
        /// call it Ciudad.
        /// </summary>
        public string Nombre { get; set; }
        public int EstadoId { get; set; }
        public int ModificadoPor { get; set; }
    }
}
