/*
 * Runs one MesApi server for the tests, fed from a JSON seed written to a temporary file, and
 * gives tests a way to log in to it. The constructor writes the seed, starts the server on a free
 * local port and records its base address. LogIn builds a Requestor on that address and turns a
 * successful log-in into an authorized requestor and a DesktopSession. Through ApiCollection,
 * xUnit creates one fixture for all classes in the "api" collection and disposes it after them,
 * which stops the server and deletes the seed file.
 */
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Services;
using Mes.Domain.Dto.Auth;
using Mes.Domain.Dto.Moderadores;
using Mes.Domain.Services;
using Microsoft.AspNetCore.Builder;
using RestSharp;

namespace JalraTor.Tests
{
    /// <summary>
    /// Starts stubs/MesApi on 127.0.0.1 with a free port and a seed written here.
    /// </summary>
    public sealed class ApiFixture : IDisposable
    {
        public const string AdminPassword = "clave-de-prueba";

        /// <summary>
        /// The $$ raw string keeps single braces as literal JSON and interpolates only {{...}};
        /// this puts the hash of AdminPassword into the director's passHash, so LogIn's default
        /// password matches. School 2, its group and EVA let tests check that lists stay within the
        /// session's school 1.
        /// </summary>
        private static readonly string Seed = $$"""
            {
              "moderadores": [ { "id": 1, "userName": "director", "passHash": "{{AdminPassword.HashString()}}", "nombre": "DIRECTORA",
                                 "escuelaId": 1, "permisos": ["Administrador", "Director"], "primeraVez": false } ],
              "estados": [ { "id": 1, "estado": "JALISCO" } ],
              "ciudades": [ { "id": 1, "ciudad": "ZAPOPAN", "estadoId": 1 } ],
              "escuelas": [ { "id": 1, "nombreEscuela": "PRIMARIA UNO", "ciudadId": 1 }, { "id": 2, "nombreEscuela": "PRIMARIA DOS", "ciudadId": 1 } ],
              "grupos": [ { "id": 1, "nombreGrupo": "2B", "turno": "VESPERTINO", "escuelaId": 1 }, { "id": 2, "nombreGrupo": "3C", "turno": "MATUTINO", "escuelaId": 2 } ],
              "profesores": [ { "id": 1, "nombre": "ANA", "apellidos": "SOTO", "grupoId": 1, "escuelaId": 1 } ],
              "alumnos": [ { "id": 1, "nombre": "LUIS", "apellidos": "GARCIA", "grupoId": 1, "escuelaId": 1 },
                           { "id": 2, "nombre": "EVA", "apellidos": "RAMOS", "grupoId": 2, "escuelaId": 2 } ],
              "credenciales": [ { "escuelaId": 1, "nombre": "Principal", "urlCredencial": "credenciales/alumno" },
                                { "escuelaId": 1, "nombre": "Profesores", "urlCredencial": "credenciales/profesor" } ],
              "notificaciones": [ { "subject": "Junta", "text": "Junta de padres.", "escuelaId": 1, "fecha": "2026-11-10T15:00:00Z" } ],
              "registros": [
                { "personaId": 1, "persona": "Alumno", "accion": "ENTRADA", "fecha": "2026-11-09T14:00:00Z" },
                { "personaId": 1, "persona": "Alumno", "accion": "SALIDA", "fecha": "2026-11-09T20:00:00Z" },
                { "personaId": 1, "persona": "Alumno", "accion": "ENTRADA", "fecha": "2026-12-01T14:00:00Z" },
                { "personaId": 2, "persona": "Alumno", "accion": "ENTRADA", "fecha": "2026-11-09T14:10:00Z" },
                { "personaId": 1, "persona": "Profesor", "accion": "ENTRADA", "fecha": "2026-11-09T13:30:00Z" }
              ]
            }
            """;

        private readonly WebApplication app;
        /// <summary>
        /// GetTempFileName creates an empty file; the constructor overwrites it with the seed and
        /// Dispose deletes it.
        /// </summary>
        private readonly string seedPath = Path.GetTempFileName();

        public string Url { get; }

        public ApiFixture()
        {
            File.WriteAllText(seedPath, Seed);
            // Port 0 leaves the choice of port to the system, so the actual address is read back
            // from app.Urls. The trailing slash lets relative paths such as "api/Alumnos" be
            // appended.
            app = MesApi.MesApiServer.Start("http://127.0.0.1:0", seedPath);
            Url = app.Urls.First() + "/";
        }

        /// <summary>
        /// Logs in as LogIn does: the hashed password, then the token on the requestor and the session.
        /// </summary>
        public async Task<(Requestor Requestor, DesktopSession Session)> LogIn(string userName = "director", string password = AdminPassword)
        {
            var requestor = new Requestor(Url);
            var response = await requestor.SendRequest<AuthResponse<ModeradorOutput>>(Method.Post, "api/Moderadores/LogIn",
                new LoginDto { UserName = userName, HashUserPass = password.HashString() });
            // A refused log-in comes back as null, so the caller gets the requestor without a
            // token and a null session instead of an exception.
            if (response == null)
                return (requestor, null);
            requestor.AddJwtAuth(response.Token);
            var session = new DesktopSession();
            session.InitSession(response.Token, response.User);
            return (requestor, session);
        }

        public void Dispose()
        {
            // Dispose is synchronous, so it waits here for the server to stop before it removes
            // the seed file.
            app.StopAsync().GetAwaiter().GetResult();
            File.Delete(seedPath);
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
