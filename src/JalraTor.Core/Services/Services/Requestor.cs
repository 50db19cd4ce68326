/*
 * Wraps one RestSharp client bound to the base URL; a token stored by AddJwtAuth is added as a
 * bearer header to every request sent after it.
 */
using JalraTor.Core.Services.Interfaces;
using RestSharp;

namespace JalraTor.Core.Services.Services
{
    public class Requestor : IRequestor
    {
        private readonly RestClient client;
        private string token;

        public Requestor(string baseUrl)
        {
            client = new RestClient(baseUrl);
        }

        public void AddJwtAuth(string token)
        {
            this.token = token;
        }

        public async Task<T> SendRequest<T>(Method method, string url, object body = null)
        {
            var request = new RestRequest(url, method);
            if (token != null)
                request.AddHeader("Authorization", $"Bearer {token}");
            if (body != null)
                request.AddJsonBody(body);

            var response = await client.ExecuteAsync<T>(request);
            // A failed status and a transport error both give default(T), which is null for
            // reference types.
            return response.IsSuccessful ? response.Data : default;
        }
    }
}
