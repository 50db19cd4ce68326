/*
 * Exercises log-in against the shared API fixture. A good log-in fills the session with moderator,
 * school and roles and returns a requestor whose token opens protected endpoints. Requests without
 * a token, to an unreachable server or with a wrong password all come back null. A new moderator
 * is created with a hashed initial password, logs in with it and changes it, after which only the
 * new password opens a session.
 */
using JalraTor.Core.Services.Services;
using Mes.Domain.Dto.Escuelas;
using Mes.Domain.Dto.Moderadores;
using Mes.Domain.Entities;
using Mes.Domain.Entities.Enums;
using Mes.Domain.Services;
using RestSharp;

namespace JalraTor.Tests
{
    /// <summary>
    /// Log-in, the session it fills and the token later requests carry.
    /// </summary>
    [Collection("api")]
    public class SessionTests
    {
        private readonly ApiFixture api;

        public SessionTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task LogIn_FillsTheSession_AndLaterRequestsCarryTheToken()
        {
            var (requestor, session) = await api.LogIn();

            Assert.Equal(1, session.ModeradorId);
            Assert.Equal(1, session.EscuelaId);
            // Assert.Equal compares the roles as a sequence, so both their values and their order
            // must match.
            Assert.Equal(new[] { Rol.Administrador, Rol.Director }, session.Permisos);

            var escuelas = await requestor.SendRequest<List<EscuelasOutPut>>(method: Method.Get, url: "api/Escuelas");
            Assert.Contains(escuelas, x => x.Id == session.EscuelaId);

            var withoutToken = new Requestor(api.Url);
            // A Requestor built only from the URL carries no token, and the protected list then
            // comes back null rather than throwing.
            Assert.Null(await withoutToken.SendRequest<List<EscuelasOutPut>>(Method.Get, "api/Escuelas"));

            // An unreachable server also answers null, the failure every screen checks for.
            var unreachable = new Requestor("http://127.0.0.1:1/");
            Assert.Null(await unreachable.SendRequest<List<EscuelasOutPut>>(Method.Get, "api/Escuelas"));
        }

        [Fact]
        public async Task LogIn_WithAWrongPassword_GivesNull()
        {
            var (_, session) = await api.LogIn(password: "otra-clave");

            Assert.Null(session);
        }

        [Fact]
        public async Task NewModerator_LogsInFirstTimeWithTheInitialPassword_ThenChangesIt()
        {
            var (admin, session) = await api.LogIn();
            // The new moderator's password is sent as its hash, while api.LogIn below is given the
            // plain text that was hashed.
            var moderador = await admin.SendRequest<Moderador>(Method.Post, "api/Moderadores", new InsertModeradorDto
            {
                UserName = "maestra@escuela.mx",
                UserPass = Hasher.HashString("inicial-123"),
                Nombre = "MAESTRA",
                Email = "maestra@escuela.mx",
                Celular = "3300001111",
                EscuelaId = session.EscuelaId,
                AgregadoPor = session.ModeradorId,
                Roles = new List<Rol> { Rol.Web }
            });
            Assert.NotNull(moderador);

            var (requestor, nueva) = await api.LogIn("maestra@escuela.mx", "inicial-123");
            Assert.Equal(moderador.Id, nueva.ModeradorId);
            Assert.Equal(new[] { Rol.Web }, nueva.Permisos);

            var changed = await requestor.SendRequest<ModeradorOutput>(Method.Put, "api/Moderadores/ChangePassword",
                new UpdatePassword { Id = nueva.ModeradorId, Password = "nueva-456".HashString() });
            // PrimeraVez turns false once the password changes. After that the old password no
            // longer opens a session and the new one does.
            Assert.False(changed.PrimeraVez);
            Assert.Null((await api.LogIn("maestra@escuela.mx", "inicial-123")).Session);
            Assert.NotNull((await api.LogIn("maestra@escuela.mx", "nueva-456")).Session);

            var lista = await admin.SendRequest<List<ModeradorOutput>>(Method.Get, $"api/Moderadores/xEscuela/{session.EscuelaId}", null);
            Assert.Contains(lista, x => x.Id == moderador.Id && x.Nombre == "MAESTRA");
        }
    }
}
