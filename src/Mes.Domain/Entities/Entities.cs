namespace Mes.Domain.Entities
{
    public class Estado
    {
        public int Id { get; set; }
    }

    public class Ciudad
    {
        public int Id { get; set; }
    }

    public class Escuela
    {
        public int Id { get; set; }
    }

    public class Moderador
    {
        public int Id { get; set; }
    }

    public class Profesor
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// A credential design of a school; UrlCredencial is the page that prints it.
    /// </summary>
    public class Credencial
    {
        public int EscuelaId { get; set; }
        public string Nombre { get; set; }
        public string UrlCredencial { get; set; }
    }
}
