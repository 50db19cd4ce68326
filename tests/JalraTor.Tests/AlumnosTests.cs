/*
 * Drives the student and guardian endpoints of the running API through the shared ApiFixture, each
 * test logging in as the seeded director. The first test creates a student, updates it and reads
 * it back from its school's list. The second creates a guardian, finds it by phone, links it to
 * seeded student 1 and saves restrictions on that link. Both rely on the seed: school 1 with group
 * 2B and student LUIS, and student EVA in school 2.
 */
using Mes.Domain.Dto.Alumnos;
using Mes.Domain.Dto.AlumnoTutor;
using Mes.Domain.Entities.Enums;
using RestSharp;

namespace JalraTor.Tests
{
    /// <summary>
    /// Students, their guardians, the link between them and its restrictions.
    /// </summary>
    [Collection("api")]
    public class AlumnosTests
    {
        /// <summary>
        /// One fixture, and so one server and one data set, is shared by every class in the "api"
        /// collection, so records made here stay visible to later tests.
        /// </summary>
        private readonly ApiFixture api;

        public AlumnosTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task Student_IsAddedToTheSchoolList_AndUpdated()
        {
            var (requestor, session) = await api.LogIn();

            var alumno = await requestor.SendRequest<AlumnosOutput>(Method.Post, "api/Alumnos", new InsertAlumnoDto
            {
                Nombre = "SOFIA", Apellidos = "LEON", FechaNacimiento = new DateTime(2018, 3, 4), Sexo = Sexo.FEMENINO,
                TipoSangre = TipoSangre.A_POSITIVO, GrupoId = 1, EscuelaId = session.EscuelaId, AgregadoPor = session.ModeradorId
            });
            // The update sends every field, not just the changed ones: it changes Apellidos, adds
            // Alergias and sets Pagado, and it takes the school id from the created student's
            // Escuela.
            await requestor.SendRequest<AlumnosOutput>(Method.Put, "api/Alumnos", new UpdateAlumnoDto
            {
                Id = alumno.Id, Nombre = "SOFIA", Apellidos = "LEON MORA", Alergias = "POLEN", FechaNacimiento = new DateTime(2018, 3, 4),
                Sexo = Sexo.FEMENINO, TipoSangre = TipoSangre.A_POSITIVO, GrupoId = 1, EscuelaId = alumno.Escuela.Id,
                Estatus = Estatus.Pendiente, Pagado = true, ModificadoPor = session.ModeradorId
            });

            // The list is asked for by the session's school (1 in the seed), so EVA, seeded in
            // school 2, must be absent, while the new student, put in group 1, must show group 2B.
            var alumnos = await requestor.SendRequest<List<AlumnosOutput>>(Method.Get, $"api/Alumnos/xEscuela/{session.EscuelaId}", null);
            var guardado = Assert.Single(alumnos, x => x.Id == alumno.Id);
            Assert.Equal("LEON MORA", guardado.Apellidos);
            Assert.True(guardado.Pagado);
            Assert.Equal("2B", guardado.Grupo.NombreGrupo);
            Assert.DoesNotContain(alumnos, x => x.Nombre == "EVA");
        }

        [Fact]
        public async Task Guardian_IsAddedFoundByPhoneAssigned_AndItsRestrictionsSaved()
        {
            var (requestor, session) = await api.LogIn();

            var tutor = await requestor.SendRequest<TutorOutPut>(Method.Post, "api/Alumnos/Tutores", new InsertTutoresDto
            {
                Nombre = "PEDRO", Apellido = "GARCIA", Telefono = "3398765432", Email = "pedro@correo.mx",
                TipoTutores = TipoTutores.PADRE, AgregadoPor = session.ModeradorId
            });
            Assert.NotEqual(0, tutor.Id);

            // Exactly one match is expected, so no other test may add a guardian with this phone.
            var encontrados = await requestor.SendRequest<List<TutorOutPut>>(Method.Get, "api/Alumnos/AsignarTutor/Busqueda/3398765432");
            Assert.Equal(tutor.Id, Assert.Single(encontrados).Id);

            // The link's TipoTutor, TUTOR, differs from the guardian's own, PADRE, so the checks
            // below can tell which value each endpoint reports: the student's profile gives the
            // link's, the school's guardian list gives the guardian's.
            var asignado = await requestor.SendRequest<RegistrarAlumnoTutorDto>(Method.Post, "api/Alumnos/AsignarTutor",
                new RegistrarAlumnoTutorDto { TutorId = tutor.Id, AlumnoId = 1, TipoTutor = TipoTutores.TUTOR, AgregadoPor = session.ModeradorId });
            Assert.NotNull(asignado);

            // The profiles pass nested items on: student -> guardian -> student, guardian -> student -> guardian.
            var alumno = await requestor.SendRequest<AlumnosOutput>(Method.Get, "api/Alumnos/1");
            var delAlumno = Assert.Single(alumno.Tutores, x => x.Id == tutor.Id);
            Assert.Equal(TipoTutores.TUTOR, delAlumno.TipoTutor);
            Assert.Contains(Assert.Single(delAlumno.Alumnos, x => x.Id == 1).Tutores, x => x.Id == tutor.Id);
            var tutores = await requestor.SendRequest<List<TutorOutPut>>(Method.Get, $"api/Alumnos/Tutores/xEscuela/{session.EscuelaId}");
            var listado = Assert.Single(tutores, x => x.Id == tutor.Id);
            Assert.Equal(TipoTutores.PADRE, listado.TipoTutor);
            Assert.Contains(Assert.Single(Assert.Single(listado.Alumnos, x => x.Id == 1).Tutores, x => x.Id == tutor.Id).Alumnos, x => x.Id == 1);

            // RestriccionesWindow reads the link tutor first, then student.
            var link = await requestor.SendRequest<AlumnoTutorOutput>(Method.Get, $"api/AlumnosTutores/{tutor.Id}/1");
            // The link, read by guardian id and then student id 1, must carry the seeded student
            // LUIS; the Put sets Restricciones and Observaciones by the link's own Id, and a
            // second read confirms that both were stored.
            Assert.Equal("LUIS", link.Alumno.Nombre);
            await requestor.SendRequest<AlumnoTutorOutput>(Method.Put, "api/AlumnosTutores",
                new RestriccionesAlumnoTutor { Id = link.Id, Restricciones = true, Observaciones = "NO RECOGE", ModificadoPor = session.ModeradorId });
            link = await requestor.SendRequest<AlumnoTutorOutput>(Method.Get, $"api/AlumnosTutores/{tutor.Id}/1");
            Assert.True(link.Restricciones);
            Assert.Equal("NO RECOGE", link.Observaciones);
        }
    }
}
