using JalraTor.Core.Services.Interfaces;
using Mes.Domain.Dto.Email;
using Mes.Domain.Dto.Notificaciones;
using RestSharp;

namespace JalraTor.Core.Services.Services
{
    /// <summary>
    /// Sends a message to a school; the API keeps it as a notification of that school.
    /// </summary>
    public class EmailService : IEmailService
    {
        private readonly IRequestor requestor;

        public EmailService(IRequestor requestor)
        {
            this.requestor = requestor;
        }

        public async Task SendEmailEscuela(EnviarEmailDto email)
        {
            await requestor.SendRequest<NotificacionesOutput>(Method.Post, "api/Notificaciones/Escuela", email);
        }
    }

    public class NotificacionService : INotificacionService
    {
    }
}
