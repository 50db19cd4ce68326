/*
 * Runs against the shared API fixture, taking a requestor and session from api.LogIn in each test.
 * One test creates, renames and lists a school's group, then adds a teacher to that group and
 * reloads the teacher alone and in the school's list. The other uploads a teacher photo, downloads
 * it by the returned URL and checks that the ID-card page shows that teacher. The session's
 * EscuelaId and ModeradorId fill the school and author fields of every body sent.
 */
using Mes.Domain.Dto.Alumnos;
using Mes.Domain.Dto.Escuelas;
using Mes.Domain.Entities;
using Mes.Domain.Entities.Enums;
using RestSharp;

namespace JalraTor.Tests
{
    /// <summary>
    /// A school's groups and teachers, the teacher's photo and ID card.
    /// </summary>
    [Collection("api")]
    public class EscuelaTests
    {
        private readonly ApiFixture api;

        /// <summary>
        /// xUnit hands in the fixture shared by the "api" collection, so these tests use the same
        /// server as the other classes in it.
        /// </summary>
        public EscuelaTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task GroupAndTeacher_AreAddedToTheSchoolAndReloaded()
        {
            var (requestor, session) = await api.LogIn();

            var grupo = await requestor.SendRequest<GruposOutputDto>(Method.Post, "api/Escuelas/Grupos", new InsertGrupoEscuela
            {
                NombreGrupo = "5A", Turno = "MATUTINO", Nivel = "PRIMARIA", EscuelaId = session.EscuelaId, AgregadoPor = session.ModeradorId
            });
            // The update reuses the Id the insert returned, so it renames the new group from 5A to
            // 5B instead of adding a second group.
            await requestor.SendRequest<GruposOutputDto>(Method.Put, "api/Escuelas/Grupos", new UpdateGruposDto
            {
                Id = grupo.Id, NombreGrupo = "5B", Turno = "MATUTINO", Nivel = "PRIMARIA", EscuelaId = session.EscuelaId, ModificadoPor = session.ModeradorId
            });
            var grupos = await requestor.SendRequest<List<GruposOutputDto>>(Method.Get, $"api/Escuelas/Grupos/xEscuela/{session.EscuelaId}");
            Assert.Contains(grupos, x => x.Id == grupo.Id && x.NombreGrupo == "5B");
            Assert.DoesNotContain(grupos, x => x.NombreGrupo == "3C");

            var profesor = await requestor.SendRequest<Profesor?>(Method.Post, "api/Escuelas/Profesores", new InsertProfesorDto
            {
                Nombre = "JUAN", Apellidos = "DIAZ", Telefono = "3311", Email = "juan@escuela.mx", TipoProfesor = TipoProfesor.AUXILIAR,
                GruposEscuelasId = grupo.Id, EscuelasId = session.EscuelaId, AgregadoPor = session.ModeradorId
            });
            // Reloading by Id checks what the server kept rather than what the insert answered:
            // both the teacher type and the group link must survive.
            var recargado = await requestor.SendRequest<ProfesoresOutput>(Method.Get, $"api/Escuelas/Profesores/{profesor.Id}", null);
            Assert.Equal(TipoProfesor.AUXILIAR, recargado.TipoProfesor);
            Assert.Equal(grupo.Id, recargado.GruposEscuelas.Id);

            var profesores = await requestor.SendRequest<List<ProfesoresOutput>>(Method.Get, $"api/Escuelas/Profesores/xEscuela/{session.EscuelaId}", null);
            Assert.Contains(profesores, x => x.Id == profesor.Id);
        }

        [Fact]
        public async Task TeacherPhoto_IsStoredAndServed_AndTheIdCardShowsTheTeacher()
        {
            var (requestor, session) = await api.LogIn();
            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4z8DwHwAFAAH/iZk9HQAAAABJRU5ErkJggg==");

            // The photo goes to teacher 1, an Id the server is expected to hold already, and the
            // call answers with the URL the image is served from.
            var url = await requestor.SendRequest<string>(Method.Put, "api/Escuelas/Profesores/UpsertFoto",
                new UpsrtFotoDto { Id = 1, Base64String = Convert.ToBase64String(png) });

            using var http = new HttpClient();
            // Downloading that URL must give back exactly the bytes sent, and the reloaded
            // teacher's Foto must then be that same URL.
            Assert.Equal(png, await http.GetByteArrayAsync(new Uri(url)));
            var profesor = await requestor.SendRequest<ProfesoresOutput>(Method.Get, "api/Escuelas/Profesores/1", null);
            Assert.Equal(url, profesor.Foto);

            var credenciales = await requestor.SendRequest<List<Credencial>>(Method.Get, $"api/Credenciales/{session.EscuelaId}", null);
            var diseno = credenciales.First(x => x.Nombre == "Profesores");
            // The card design named Profesores gives a page URL, and the aId query picks the
            // teacher. The page must show the teacher's name and the photo URL.
            var pagina = await http.GetStringAsync($"{diseno.UrlCredencial}?aId={profesor.Id}");
            Assert.Contains("ANA SOTO", pagina);
            Assert.Contains(url, pagina);
        }
    }
}
