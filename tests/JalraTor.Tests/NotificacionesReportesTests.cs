/*
 * Checks two flows against the shared API fixture. An e-mail sent to the school through
 * EmailService must then appear among that school's notifications but not among another school's.
 * An existing notification listed beside it must carry a Fecha already in local time. A report
 * filtered by school, entry action and a UTC day window must return one student row and one
 * teacher row. The student rows only move to local time once UtcToLocalTime is called on them.
 */
using JalraTor.Core.Services.Services;
using Mes.Domain.Dto.Email;
using Mes.Domain.Dto.Notificaciones;
using Mes.Domain.Dto.Reportes;
using Mes.Domain.Entities.Enums;
using RestSharp;
using System.Collections.ObjectModel;

namespace JalraTor.Tests
{
    [Collection("api")]
    public class NotificacionesReportesTests
    {
        private readonly ApiFixture api;

        public NotificacionesReportesTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task EmailToTheSchool_IsListedAmongItsNotifications()
        {
            var (requestor, session) = await api.LogIn();

            await new EmailService(requestor).SendEmailEscuela(new EnviarEmailDto
            {
                Subject = "Suspension", Text = "No habra clases el lunes.", EscuelaId = session.EscuelaId, AgregadoPor = session.ModeradorId
            });

            var escuela = await requestor.SendRequest<ObservableCollection<NotificacionesOutput>>(Method.Get, $"api/Notificaciones/xEscuela?ids={session.EscuelaId}");
            Assert.Contains(escuela, x => x.Subject == "Suspension" && x.Text == "No habra clases el lunes.");
            // The list shows Fecha as it comes: the API answers it in local time.
            var junta = Assert.Single(escuela, x => x.Subject == "Junta");
            // The tuple also compares Kind because DateTime equality looks only at ticks, so a
            // value with the same ticks marked Utc would pass without it.
            Assert.Equal((DateTimeKind.Local, new DateTime(2026, 11, 10, 15, 0, 0, DateTimeKind.Utc).ToLocalTime()), (junta.Fecha.Kind, junta.Fecha));
            var otra = await requestor.SendRequest<ObservableCollection<NotificacionesOutput>>(Method.Get, "api/Notificaciones/xEscuela?ids=2");
            // Notifications are filtered by the ids query, so the school with id 2 must not see
            // the e-mail sent to the logged-in school.
            Assert.DoesNotContain(otra, x => x.Subject == "Suspension");
        }

        [Fact]
        public async Task Reports_FilterBySchoolActionAndDates_AndRowsTurnToLocalTime()
        {
            var (requestor, session) = await api.LogIn();
            var peticion = new RegistrosRequestDto
            {
                EscuelaId = session.EscuelaId, Accion = AccionRegistro.ENTRADA,
                Inicio = new DateTime(2026, 11, 9, 0, 0, 0, DateTimeKind.Utc), Final = new DateTime(2026, 11, 9, 23, 59, 0, DateTimeKind.Utc)
            };

            var alumnos = await requestor.SendRequest<List<RegistroAlumnoOut>>(Method.Post, "api/Reportes/RegistrosAlumnos", peticion);
            var fila = Assert.Single(alumnos);
            Assert.Equal(("LUIS GARCIA", 1, "2B", "VESPERTINO"), (fila.Nombre, fila.GrupoId, fila.Grupo, fila.Turno));

            var utc = new DateTime(2026, 11, 9, 14, 0, 0, DateTimeKind.Utc);
            // UtcToLocalTime changes each row in place. Because fila is the same object as the
            // single list entry, the checks below see the change.
            alumnos.ForEach(x => x.UtcToLocalTime());
            Assert.Equal(DateTimeKind.Local, fila.Fecha.Kind);
            Assert.Equal(utc.ToLocalTime(), fila.Fecha);

            var profesores = await requestor.SendRequest<List<RegistroProfesorOut>>(Method.Post, "api/Reportes/RegistrosProfesores", peticion);
            Assert.Equal("ANA SOTO", Assert.Single(profesores).Nombre);
        }
    }
}
