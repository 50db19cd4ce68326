/*
 * Exercises the state, city and school catalogue endpoints against the shared API fixture. The
 * first test builds a chain in which each record depends on the one before: a new state, a city in
 * that state, then a school in that city. It posts and updates each record, then reads it back.
 * The second test checks that a city pointing at a missing state is refused.
 */
using Mes.Domain.Dto.Escuelas;
using Mes.Domain.Dto.Estados;
using Mes.Domain.Entities;
using Mes.Domain.Entities.Enums;
using RestSharp;

namespace JalraTor.Tests
{
    /// <summary>
    /// The administrators' catalogues of states, cities and schools, as their screens send them.
    /// </summary>
    [Collection("api")]
    public class CatalogosTests
    {
        private readonly ApiFixture api;

        public CatalogosTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task StateCityAndSchool_AreAddedListedAndUpdated()
        {
            var (requestor, session) = await api.LogIn();

            var estado = await requestor.SendRequest<Estado>(Method.Post, "api/Catalogos/Estados",
                new InsertEstadoDto { Estado = "COLIMA", AgregadoPor = session.ModeradorId });
            await requestor.SendRequest<Estado>(Method.Put, "api/Catalogos/Estados",
                new UpdateEstadoDto { Id = estado.Id, Estado = "NAYARIT", ModificadoPor = session.ModeradorId });
            // Contains rather than Single, because the list also holds the seeded JALISCO and any
            // state that other tests added.
            var estados = await requestor.SendRequest<List<EstadoOutput>>(Method.Get, "api/Catalogos/Estados");
            Assert.Contains(estados, x => x.Id == estado.Id && x.Estado == "NAYARIT");

            var ciudad = await requestor.SendRequest<Ciudad>(Method.Post, "api/Catalogos/Ciudades",
                new InsertCiudadDto { Ciudad = "TEPIK", EstadoId = estado.Id, AgregadoPor = session.ModeradorId });
            // The update DTO carries the city's name in Nombre, while the insert DTO and the
            // output use Ciudad; the name changes from TEPIK to TEPIC, so the read-back proves the
            // update was applied.
            await requestor.SendRequest<Ciudad>(Method.Put, "api/Catalogos/Ciudades",
                new UpdateCiudadDto { Id = ciudad.Id, Nombre = "TEPIC", EstadoId = estado.Id, ModificadoPor = session.ModeradorId });
            var ciudades = await requestor.SendRequest<List<CiudadOutput>>(Method.Get, "api/Catalogos/Ciudades", null);
            var guardada = Assert.Single(ciudades, x => x.Id == ciudad.Id);
            Assert.Equal("TEPIC", guardada.Ciudad);
            // The city output nests its state as an object, so that object's Id is compared with
            // the state created above.
            Assert.Equal(estado.Id, guardada.Estado.Id);

            var escuela = await requestor.SendRequest<Escuela>(Method.Post, "api/Escuelas",
                new InsertEscuelasDto { NombreEscuela = "SECUNDARIA", ClaveEscuela = "18DES", CiudadId = ciudad.Id, AgregadoPor = session.ModeradorId });
            await requestor.SendRequest<Escuela>(Method.Put, "api/Escuelas", new UpdateEscuelaDto
            {
                Id = escuela.Id, NombreEscuela = "SECUNDARIA TECNICA", ClaveEscuela = "18DES", CiudadId = ciudad.Id,
                Estatus = Estatus.Activo, ModificadoPor = session.ModeradorId
            });
            // The school is read back by id; its output gives the city as a plain CiudadId.
            var leida = await requestor.SendRequest<EscuelasOutPut>(Method.Get, $"api/Escuelas/{escuela.Id}");
            Assert.Equal("SECUNDARIA TECNICA", leida.NombreEscuela);
            Assert.Equal(ciudad.Id, leida.CiudadId);
        }

        [Fact]
        public async Task ACityOfAStateThatDoesNotExist_IsRefused()
        {
            var (requestor, session) = await api.LogIn();

            var ciudad = await requestor.SendRequest<Ciudad>(Method.Post, "api/Catalogos/Ciudades",
                new InsertCiudadDto { Ciudad = "NINGUNA", EstadoId = 999, AgregadoPor = session.ModeradorId });

            // State 999 is not in the seed; the refusal reaches the test as a null result from
            // SendRequest rather than as an exception.
            Assert.Null(ciudad);
        }
    }
}
