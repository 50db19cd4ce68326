/*
 * Data shapes for moderators, the program's users. They cover log-in, password change, creation
 * and update. ModeradorOutput is the returned user, and AuthResponse pairs a token with a user of
 * any type T.
 */
using Mes.Domain.Entities.Enums;

namespace Mes.Domain.Dto.Moderadores
{
    public class ModeradorOutput
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Email { get; set; }
        public string Celular { get; set; }
        public int EscuelaId { get; set; }
        /// <summary>
        /// May arrive null; DesktopSession.InitSession replaces a null list with an empty one.
        /// </summary>
        public List<Rol> Permisos { get; set; }
        public bool PrimeraVez { get; set; }
    }

    public class LoginDto
    {
        public string UserName { get; set; }
        public string HashUserPass { get; set; }
    }

    public class UpdatePassword
    {
        public int Id { get; set; }
        public string Password { get; set; }
    }

    public class InsertModeradorDto
    {
        public string UserName { get; set; }
        public string UserPass { get; set; }
        public string Nombre { get; set; }
        public string Email { get; set; }
        public string Celular { get; set; }
        public int EscuelaId { get; set; }
        public int AgregadoPor { get; set; }
        /// <summary>
        /// Roles here and in UpdateModeradorDto correspond to Permisos in ModeradorOutput; only the
        /// names differ.
        /// </summary>
        public List<Rol> Roles { get; set; }
    }

    public class UpdateModeradorDto
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Email { get; set; }
        public string Celular { get; set; }
        /// <summary>
        /// Status can only be changed by an update; InsertModeradorDto has no Estatus.
        /// </summary>
        public Estatus Estatus { get; set; }
        public int ModificadoPor { get; set; }
        public List<Rol> Roles { get; set; }
    }
}

namespace Mes.Domain.Dto.Auth
{
    public class AuthResponse<T>
    {
        public string Token { get; set; }
        public T User { get; set; }
    }
}
