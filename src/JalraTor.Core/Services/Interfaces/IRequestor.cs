using Mes.Domain.Dto.Email;
using RestSharp;

namespace JalraTor.Core.Services.Interfaces
{
    public interface IRequestor
    {
        /// <summary>
        /// Sends body as JSON to url (relative to the API's base address) and returns the answer,
        /// or default when the answer is not a success.
        /// </summary>
        Task<T> SendRequest<T>(Method method, string url, object body = null);

        /// <summary>
        /// Every later request carries "Authorization: Bearer token".
        /// </summary>
        void AddJwtAuth(string token);
    }

    public interface IEmailService
    {
        Task SendEmailEscuela(EnviarEmailDto email);
    }

    public interface INotificacionService
    {
    }
}
