using Mes.Domain.Dto.Moderadores;
using Mes.Domain.Entities.Enums;

namespace JalraTor.Core.Objects
{
    /// <summary>
    /// The logged-in moderator, shared by every screen (registered as a singleton).
    /// </summary>
    public class DesktopSession
    {
        public int ModeradorId { get; private set; }

        /// <summary>
        /// The school the screens work on; an administrator changes it from the main menu.
        /// </summary>
        public int EscuelaId { get; set; }

        public List<Rol> Permisos { get; private set; } = new List<Rol>();

        public void InitSession(string token, ModeradorOutput user)
        {
            ModeradorId = user.Id;
            EscuelaId = user.EscuelaId;
            Permisos = user.Permisos ?? new List<Rol>();
        }
    }
}
