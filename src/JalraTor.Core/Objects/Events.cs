using Mes.Domain.Entities.Enums;
using Prism.Events;

namespace JalraTor.Core.Objects
{
    /// <summary>
    /// true shows the shell's progress indicator, false hides it.
    /// </summary>
    public class RequestProgressBarEvent : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// Published at login with the moderator's permissions.
    /// </summary>
    public class SetPermissionEvent : PubSubEvent<List<Rol>>
    {
    }
}
