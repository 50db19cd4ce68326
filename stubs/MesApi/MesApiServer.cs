// Working replacement for the program's web API (the real one cannot be had here): ASP.NET Core
// minimal API over the in-memory Store, with Mes.Domain's DTOs on the wire. Only the endpoints the
// program calls, plus api/Notificaciones/Escuela used by EmailService.
// Every api/ route except the log-in needs "Authorization: Bearer <token>" of an issued token;
// the photos (/fotos/N.png) and the credential pages (/credenciales/...) are opened without one.
using System.Security.Cryptography;
using System.Net;
using Mes.Domain.Dto.Alumnos;
using Mes.Domain.Dto.AlumnoTutor;
using Mes.Domain.Dto.Auth;
using Mes.Domain.Dto.Email;
using Mes.Domain.Dto.Escuelas;
using Mes.Domain.Dto.Estados;
using Mes.Domain.Dto.Moderadores;
using Mes.Domain.Dto.Notificaciones;
using Mes.Domain.Dto.Reportes;
using Mes.Domain.Entities;
using Mes.Domain.Entities.Enums;

namespace MesApi;

public static class MesApiServer
{
    public const string DefaultUrl = "http://localhost:5080";

    /// <summary>For tests: builds and starts the server on <paramref name="url"/> (e.g. http://127.0.0.1:0
    /// for a free port; the bound address is then in app.Urls) with the given seed file. Stop it with
    /// StopAsync/DisposeAsync.</summary>
    public static WebApplication Start(string url, string seedPath)
    {
        var app = Build(new[] { "--urls", url, "--seed", seedPath });
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>Builds the server from command-line arguments: --urls (default http://localhost:5080),
    /// --seed FILE (default seed.json in the content root, i.e. the project folder under dotnet run).</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls(DefaultUrl);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var seed = builder.Configuration["seed"] ?? Path.Combine(builder.Environment.ContentRootPath, "seed.json");
        var db = Store.Load(Path.GetFullPath(seed));

        var app = builder.Build();

        // One request at a time (the store is plain lists), and the token check for api/.
        var gate = new SemaphoreSlim(1);
        app.Use(async (ctx, next) =>
        {
            await gate.WaitAsync();
            try
            {
                var path = ctx.Request.Path;
                if (path.StartsWithSegments("/api") && !path.Equals("/api/Moderadores/LogIn", StringComparison.OrdinalIgnoreCase))
                {
                    var auth = ctx.Request.Headers.Authorization.ToString();
                    if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || !db.Tokens.TryGetValue(auth[7..].Trim(), out var moderadorId))
                    {
                        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return;
                    }
                    ctx.Items["moderadorId"] = moderadorId;
                }
                await next(ctx);
            }
            finally { gate.Release(); }
        });

        MapOpen(app, db);
        MapApi(app.MapGroup("api"), db);
        return app;
    }

    static string BaseUrl(HttpRequest r) => $"{r.Scheme}://{r.Host}{r.PathBase}";

    static string Absolute(HttpRequest r, string url) =>
        url is null || url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
            ? url : $"{BaseUrl(r)}/{url.TrimStart('/')}";

    /// <summary>Stored times are UTC; a seed time written without an offset is taken as UTC too.</summary>
    static DateTime Utc(DateTime d) => d.Kind switch
    {
        DateTimeKind.Local => d.ToUniversalTime(),
        DateTimeKind.Unspecified => DateTime.SpecifyKind(d, DateTimeKind.Utc),
        _ => d
    };

    /// <summary>Log-in, photos and credential pages: no token.</summary>
    static void MapOpen(WebApplication app, Store db)
    {
        app.MapPost("api/Moderadores/LogIn", (LoginDto d) =>
        {
            var m = db.Moderadores.FirstOrDefault(m => m.Estatus != Estatus.Inactivo
                && string.Equals(m.UserName, d.UserName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(m.PassHash, d.HashUserPass, StringComparison.OrdinalIgnoreCase));
            if (m is null) return Results.Unauthorized();
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            db.Tokens[token] = m.Id;
            return Results.Ok(new AuthResponse<ModeradorOutput> { Token = token, User = db.Out(m) });
        });

        app.MapGet("fotos/{n:int}.png", (int n) =>
            db.Fotos.TryGetValue(n, out var bytes) ? Results.File(bytes, "image/png") : Results.NotFound());

        // The credential designs' pages; the program appends ?aId=<person id>.
        app.MapGet("credenciales/alumno", (int aId) =>
            db.Alumnos.Find(a => a.Id == aId) is { } a
                ? CredentialPage("Alumno", $"{a.Nombre} {a.Apellidos}", db.Grupos.Find(g => g.Id == a.GrupoId), db.Escuelas.Find(e => e.Id == a.EscuelaId), a.Foto)
                : Results.NotFound());
        app.MapGet("credenciales/profesor", (int aId) =>
            db.Profesores.Find(p => p.Id == aId) is { } p
                ? CredentialPage("Profesor", $"{p.Nombre} {p.Apellidos}", db.Grupos.Find(g => g.Id == p.GrupoId), db.Escuelas.Find(e => e.Id == p.EscuelaId), p.Foto)
                : Results.NotFound());
    }

    static IResult CredentialPage(string tipo, string nombre, GrupoRow g, EscuelasOutPut e, string foto)
    {
        static string H(string s) => WebUtility.HtmlEncode(s ?? "");
        var img = string.IsNullOrEmpty(foto) ? "" : $"<img src=\"{H(foto)}\" alt=\"Foto\" height=\"240\">";
        var html = $"""
            <!DOCTYPE html>
            <html><head><meta charset="utf-8"><title>{H(nombre)}</title></head>
            <body>
            <h1>{H(e?.NombreEscuela)}</h1>
            {img}
            <h2>{H(nombre)}</h2>
            <p>{H(tipo)} - {H(g?.NombreGrupo)} {H(g?.Turno)}</p>
            </body></html>
            """;
        return Results.Content(html, "text/html; charset=utf-8");
    }

    /// <summary>Stores an uploaded photo and answers its URL (a JSON string).</summary>
    static IResult SaveFoto(Store db, HttpRequest req, UpsrtFotoDto d, Action<string> setFoto)
    {
        byte[] bytes;
        try { bytes = Convert.FromBase64String(d.Base64String ?? ""); }
        catch (FormatException) { return Results.BadRequest(); }
        if (bytes.Length == 0) return Results.BadRequest();
        var n = db.Fotos.Count + 1;
        db.Fotos[n] = bytes;
        var url = $"{BaseUrl(req)}/fotos/{n}.png";
        setFoto(url);
        return Results.Json(url);
    }

    static void MapApi(RouteGroupBuilder api, Store db)
    {
        // ---- Catálogos: estados y ciudades
        api.MapGet("Catalogos/Estados", () => Results.Ok(db.Estados));
        api.MapPost("Catalogos/Estados", (InsertEstadoDto d) =>
        {
            var e = new EstadoOutput { Id = Store.NextId(db.Estados, x => x.Id), Estado = d.Estado };
            db.Estados.Add(e);
            return Results.Ok(new Estado { Id = e.Id });
        });
        api.MapPut("Catalogos/Estados", (UpdateEstadoDto d) =>
        {
            if (db.Estados.Find(x => x.Id == d.Id) is not { } e) return Results.NotFound();
            e.Estado = d.Estado;
            return Results.Ok(new Estado { Id = e.Id });
        });

        api.MapGet("Catalogos/Ciudades", () => Results.Ok(db.Ciudades.Select(db.Out)));
        api.MapPost("Catalogos/Ciudades", (InsertCiudadDto d) =>
        {
            if (!db.Estados.Exists(x => x.Id == d.EstadoId)) return Results.BadRequest();
            var c = new CiudadRow { Id = Store.NextId(db.Ciudades, x => x.Id), Ciudad = d.Ciudad, EstadoId = d.EstadoId };
            db.Ciudades.Add(c);
            return Results.Ok(new Ciudad { Id = c.Id });
        });
        api.MapPut("Catalogos/Ciudades", (UpdateCiudadDto d) =>
        {
            if (db.Ciudades.Find(x => x.Id == d.Id) is not { } c) return Results.NotFound();
            if (!db.Estados.Exists(x => x.Id == d.EstadoId)) return Results.BadRequest();
            (c.Ciudad, c.EstadoId) = (d.Nombre, d.EstadoId);
            return Results.Ok(new Ciudad { Id = c.Id });
        });

        // ---- Escuelas
        api.MapGet("Escuelas", () => Results.Ok(db.Escuelas));
        api.MapGet("Escuelas/{id:int}", (int id) =>
            db.Escuelas.Find(x => x.Id == id) is { } e ? Results.Ok(e) : Results.NotFound());
        api.MapPost("Escuelas", (InsertEscuelasDto d) =>
        {
            if (!db.Ciudades.Exists(x => x.Id == d.CiudadId)) return Results.BadRequest();
            var e = new EscuelasOutPut
            {
                Id = Store.NextId(db.Escuelas, x => x.Id), ClaveEscuela = d.ClaveEscuela, NombreEscuela = d.NombreEscuela,
                DireccionEscuela = d.DireccionEscuela, TelefonoEscuela = d.TelefonoEscuela, EmailEscuela = d.EmailEscuela,
                UrlEscuela = d.UrlEscuela, CiudadId = d.CiudadId, Estatus = Estatus.Activo
            };
            db.Escuelas.Add(e);
            return Results.Ok(new Escuela { Id = e.Id });
        });
        api.MapPut("Escuelas", (UpdateEscuelaDto d) =>
        {
            if (db.Escuelas.Find(x => x.Id == d.Id) is not { } e) return Results.NotFound();
            if (!db.Ciudades.Exists(x => x.Id == d.CiudadId)) return Results.BadRequest();
            (e.ClaveEscuela, e.NombreEscuela, e.DireccionEscuela, e.TelefonoEscuela, e.EmailEscuela, e.UrlEscuela, e.CiudadId, e.Estatus) =
                (d.ClaveEscuela, d.NombreEscuela, d.DireccionEscuela, d.TelefonoEscuela, d.EmailEscuela, d.UrlEscuela, d.CiudadId, d.Estatus);
            return Results.Ok(new Escuela { Id = e.Id });
        });

        // ---- Grupos
        api.MapGet("Escuelas/Grupos/xEscuela/{id:int}", (int id) =>
            Results.Ok(db.Grupos.Where(g => g.EscuelaId == id).Select(Store.Out)));
        api.MapPost("Escuelas/Grupos", (InsertGrupoEscuela d) =>
        {
            if (!db.Escuelas.Exists(x => x.Id == d.EscuelaId)) return Results.BadRequest();
            var g = new GrupoRow { Id = Store.NextId(db.Grupos, x => x.Id), NombreGrupo = d.NombreGrupo, Turno = d.Turno, Nivel = d.Nivel, EscuelaId = d.EscuelaId };
            db.Grupos.Add(g);
            return Results.Ok(Store.Out(g));
        });
        api.MapPut("Escuelas/Grupos", (UpdateGruposDto d) =>
        {
            if (db.Grupos.Find(x => x.Id == d.Id) is not { } g) return Results.NotFound();
            if (!db.Escuelas.Exists(x => x.Id == d.EscuelaId)) return Results.BadRequest();
            (g.NombreGrupo, g.Turno, g.Nivel, g.EscuelaId) = (d.NombreGrupo, d.Turno, d.Nivel, d.EscuelaId);
            return Results.Ok(Store.Out(g));
        });

        bool GrupoDeEscuela(int grupoId, int escuelaId) => db.Grupos.Exists(g => g.Id == grupoId && g.EscuelaId == escuelaId);

        // ---- Profesores
        api.MapGet("Escuelas/Profesores/xEscuela/{id:int}", (int id) =>
            Results.Ok(db.Profesores.Where(p => p.EscuelaId == id).Select(db.Out)));
        api.MapGet("Escuelas/Profesores/{id:int}", (int id) =>
            db.Profesores.Find(p => p.Id == id) is { } p ? Results.Ok(db.Out(p)) : Results.NotFound());
        api.MapPost("Escuelas/Profesores", (InsertProfesorDto d) =>
        {
            if (!GrupoDeEscuela(d.GruposEscuelasId, d.EscuelasId)) return Results.BadRequest();
            var p = new ProfesorRow
            {
                Id = Store.NextId(db.Profesores, x => x.Id), Nombre = d.Nombre, Apellidos = d.Apellidos, Telefono = d.Telefono,
                Email = d.Email, TipoProfesor = d.TipoProfesor, Estatus = Estatus.Activo, GrupoId = d.GruposEscuelasId, EscuelaId = d.EscuelasId
            };
            db.Profesores.Add(p);
            return Results.Ok(new Profesor { Id = p.Id });
        });
        api.MapPut("Escuelas/Profesores", (UpdateProfesorDto d) =>
        {
            if (db.Profesores.Find(x => x.Id == d.Id) is not { } p) return Results.NotFound();
            if (!GrupoDeEscuela(d.GruposEscuelasId, d.EscuelasId)) return Results.BadRequest();
            (p.Nombre, p.Apellidos, p.Telefono, p.Email, p.TipoProfesor, p.Estatus, p.GrupoId, p.EscuelaId) =
                (d.Nombre, d.Apellidos, d.Telefono, d.Email, d.TipoProfesor, d.Estatus, d.GruposEscuelasId, d.EscuelasId);
            return Results.Ok(new Profesor { Id = p.Id });
        });
        api.MapPut("Escuelas/Profesores/UpsertFoto", (UpsrtFotoDto d, HttpRequest req) =>
            db.Profesores.Find(x => x.Id == d.Id) is { } p ? SaveFoto(db, req, d, u => p.Foto = u) : Results.NotFound());

        // ---- Credenciales (designs of a school; the page URL is made absolute for this server)
        api.MapGet("Credenciales/{escuelaId:int}", (int escuelaId, HttpRequest req) =>
            Results.Ok(db.Credenciales.Where(c => c.EscuelaId == escuelaId).Select(c =>
                new Credencial { EscuelaId = c.EscuelaId, Nombre = c.Nombre, UrlCredencial = Absolute(req, c.UrlCredencial) })));

        // ---- Moderadores
        api.MapPut("Moderadores/ChangePassword", (UpdatePassword d, HttpContext ctx) =>
        {
            if (db.Moderadores.Find(x => x.Id == d.Id) is not { } m) return Results.NotFound();
            if ((int)ctx.Items["moderadorId"]! != m.Id) return Results.StatusCode(StatusCodes.Status403Forbidden);
            if (string.IsNullOrEmpty(d.Password)) return Results.BadRequest();
            (m.PassHash, m.PrimeraVez) = (d.Password, false);
            return Results.Ok(db.Out(m));
        });
        api.MapGet("Moderadores/xEscuela/{id:int}", (int id) =>
            Results.Ok(db.Moderadores.Where(m => m.EscuelaId == id).Select(db.Out)));
        api.MapPost("Moderadores", (InsertModeradorDto d) =>
        {
            if (string.IsNullOrWhiteSpace(d.UserName) || string.IsNullOrEmpty(d.UserPass)) return Results.BadRequest();
            if (db.Moderadores.Exists(x => string.Equals(x.UserName, d.UserName, StringComparison.OrdinalIgnoreCase))) return Results.Conflict();
            if (!db.Escuelas.Exists(x => x.Id == d.EscuelaId)) return Results.BadRequest();
            var m = new ModeradorRow
            {
                Id = Store.NextId(db.Moderadores, x => x.Id), UserName = d.UserName, PassHash = d.UserPass, Nombre = d.Nombre,
                Email = d.Email, Celular = d.Celular, EscuelaId = d.EscuelaId, Permisos = d.Roles ?? new(), PrimeraVez = true, Estatus = Estatus.Activo
            };
            db.Moderadores.Add(m);
            return Results.Ok(new Moderador { Id = m.Id });
        });
        api.MapPut("Moderadores", (UpdateModeradorDto d) =>
        {
            if (db.Moderadores.Find(x => x.Id == d.Id) is not { } m) return Results.NotFound();
            (m.Nombre, m.Email, m.Celular, m.Estatus, m.Permisos) = (d.Nombre, d.Email, d.Celular, d.Estatus, d.Roles ?? new());
            return Results.Ok(new Moderador { Id = m.Id });
        });

        // ---- Alumnos
        api.MapGet("Alumnos/xEscuela/{id:int}", (int id) =>
            Results.Ok(db.Alumnos.Where(a => a.EscuelaId == id).Select(a => db.Out(a))));
        api.MapGet("Alumnos/{id:int}", (int id) =>
            db.Alumnos.Find(a => a.Id == id) is { } a ? Results.Ok(db.Out(a)) : Results.NotFound());
        api.MapPost("Alumnos", (InsertAlumnoDto d) =>
        {
            if (!GrupoDeEscuela(d.GrupoId, d.EscuelaId)) return Results.BadRequest();
            var a = new AlumnoRow
            {
                Id = Store.NextId(db.Alumnos, x => x.Id), Nombre = d.Nombre, Apellidos = d.Apellidos, Alergias = d.Alergias,
                Observaciones = d.Observaciones, FechaNacimiento = d.FechaNacimiento, Sexo = d.Sexo, TipoSangre = d.TipoSangre,
                Estatus = Estatus.Pendiente, GrupoId = d.GrupoId, EscuelaId = d.EscuelaId
            };
            db.Alumnos.Add(a);
            return Results.Ok(db.Out(a));
        });
        api.MapPut("Alumnos", (UpdateAlumnoDto d) =>
        {
            if (db.Alumnos.Find(x => x.Id == d.Id) is not { } a) return Results.NotFound();
            if (!GrupoDeEscuela(d.GrupoId, d.EscuelaId)) return Results.BadRequest();
            (a.Nombre, a.Apellidos, a.Alergias, a.Observaciones, a.FechaNacimiento, a.Sexo, a.TipoSangre) =
                (d.Nombre, d.Apellidos, d.Alergias, d.Observaciones, d.FechaNacimiento, d.Sexo, d.TipoSangre);
            (a.Pagado, a.Estatus, a.GrupoId, a.EscuelaId) = (d.Pagado, d.Estatus, d.GrupoId, d.EscuelaId);
            return Results.Ok(db.Out(a));
        });
        api.MapPut("Alumnos/UpsertFoto", (UpsrtFotoDto d, HttpRequest req) =>
            db.Alumnos.Find(x => x.Id == d.Id) is { } a ? SaveFoto(db, req, d, u => a.Foto = u) : Results.NotFound());

        // ---- Tutores and their links to students
        static string Digits(string s) => new((s ?? "").Where(char.IsDigit).ToArray());
        api.MapGet("Alumnos/AsignarTutor/Busqueda/{*telefono}", (string telefono) =>
        {
            var buscado = Digits(Uri.UnescapeDataString(telefono ?? ""));
            return Results.Ok(buscado.Length == 0 ? new List<TutorOutPut>()
                : db.Tutores.Where(t => Digits(t.Telefono) == buscado).Select(t => db.Out(t)).ToList());
        });
        api.MapPost("Alumnos/AsignarTutor", (RegistrarAlumnoTutorDto d) =>
        {
            if (!db.Tutores.Exists(t => t.Id == d.TutorId) || !db.Alumnos.Exists(a => a.Id == d.AlumnoId)) return Results.NotFound();
            if (db.AlumnosTutores.Exists(l => l.TutorId == d.TutorId && l.AlumnoId == d.AlumnoId)) return Results.Conflict();
            db.AlumnosTutores.Add(new AlumnoTutorRow
            {
                Id = Store.NextId(db.AlumnosTutores, x => x.Id), TutorId = d.TutorId, AlumnoId = d.AlumnoId, TipoTutor = d.TipoTutor
            });
            return Results.Ok(d);
        });
        api.MapGet("Alumnos/Tutores/xEscuela/{id:int}", (int id) =>
            Results.Ok(db.Tutores.Where(t => db.AlumnosDe(t).Any(a => a.EscuelaId == id)).Select(t => db.Out(t))));
        api.MapPost("Alumnos/Tutores", (InsertTutoresDto d) =>
        {
            var t = new TutorRow
            {
                Id = Store.NextId(db.Tutores, x => x.Id), Nombre = d.Nombre, Apellido = d.Apellido, Telefono = d.Telefono,
                Email = d.Email, TipoTutor = d.TipoTutores
            };
            db.Tutores.Add(t);
            return Results.Ok(db.Out(t));
        });
        api.MapPut("Alumnos/Tutores", (UpdateTutorDto d) =>
        {
            if (db.Tutores.Find(x => x.Id == d.Id) is not { } t) return Results.NotFound();
            (t.Nombre, t.Apellido, t.Telefono, t.Email, t.TipoTutor) = (d.Nombre, d.Apellido, d.Telefono, d.Email, d.TipoTutor);
            return Results.Ok(db.Out(t));
        });
        api.MapPut("Alumnos/Tutores/UpsertFoto", (UpsrtFotoDto d, HttpRequest req) =>
            db.Tutores.Find(x => x.Id == d.Id) is { } t ? SaveFoto(db, req, d, u => t.Foto = u) : Results.NotFound());

        AlumnoTutorOutput LinkOut(AlumnoTutorRow l) => new()
        {
            Id = l.Id, Restricciones = l.Restricciones, Observaciones = l.Observaciones,
            Alumno = db.Out(db.Alumnos.Find(a => a.Id == l.AlumnoId), 0),
            Tutor = db.Out(db.Tutores.Find(t => t.Id == l.TutorId), 0)
        };
        api.MapGet("AlumnosTutores/{tutorId:int}/{alumnoId:int}", (int tutorId, int alumnoId) =>
            db.AlumnosTutores.Find(l => l.TutorId == tutorId && l.AlumnoId == alumnoId) is { } l ? Results.Ok(LinkOut(l)) : Results.NotFound());
        api.MapPut("AlumnosTutores", (RestriccionesAlumnoTutor d) =>
        {
            if (db.AlumnosTutores.Find(x => x.Id == d.Id) is not { } l) return Results.NotFound();
            (l.Restricciones, l.Observaciones) = (d.Restricciones, d.Observaciones);
            return Results.Ok(LinkOut(l));
        });

        // ---- Notificaciones
        // The lists answer the time in this server's local time, with its offset: the view shows Fecha as it comes.
        List<NotificacionesOutput> Notificaciones(Func<NotificacionRow, bool> which) =>
            db.Notificaciones.Where(which).OrderByDescending(n => n.Fecha)
                .Select(n => new NotificacionesOutput { Subject = n.Subject, Text = n.Text, Fecha = Utc(n.Fecha).ToLocalTime() }).ToList();
        api.MapGet("Notificaciones/xEscuela", (int[] ids) =>
            Results.Ok(Notificaciones(n => n.EscuelaId is { } id && ids.Contains(id))));
        api.MapGet("Notificaciones/xGrupo", (int[] idg) =>
            Results.Ok(Notificaciones(n => n.GrupoId is { } id && idg.Contains(id))));
        api.MapGet("Notificaciones/xAlumno", (int[] ida) =>
            Results.Ok(Notificaciones(n => n.AlumnoId is { } id && ida.Contains(id))));
        api.MapPost("Notificaciones/Escuela", (EnviarEmailDto d) =>
        {
            if (!db.Escuelas.Exists(e => e.Id == d.EscuelaId)) return Results.NotFound();
            var n = new NotificacionRow { Subject = d.Subject, Text = d.Text, EscuelaId = d.EscuelaId, Fecha = DateTime.UtcNow };
            db.Notificaciones.Add(n);
            return Results.Ok(new NotificacionesOutput { Subject = n.Subject, Text = n.Text, Fecha = n.Fecha });
        });

        // ---- Reportes: attendance records of the school's students/teachers, by action and date range (UTC)
        List<(string Nombre, GrupoRow Grupo, DateTime Fecha)> Registros(RegistrosRequestDto r, Persona persona)
        {
            // The program sends the days its user picked: with an offset, or without one meaning local
            // time (of this server, normally the program's own machine); ToUniversalTime covers both.
            var (inicio, final) = (r.Inicio.ToUniversalTime(), r.Final.ToUniversalTime());
            var result = new List<(string, GrupoRow, DateTime)>();
            foreach (var x in db.Registros.Where(x => x.Persona == persona && x.Accion == r.Accion).OrderBy(x => Utc(x.Fecha)))
            {
                var fecha = Utc(x.Fecha);
                if (fecha < inicio || fecha > final) continue;
                var (nombre, grupoId, escuelaId) = persona == Persona.Alumno
                    ? db.Alumnos.Find(a => a.Id == x.PersonaId) is { } a ? ($"{a.Nombre} {a.Apellidos}", a.GrupoId, a.EscuelaId) : (null, 0, 0)
                    : db.Profesores.Find(p => p.Id == x.PersonaId) is { } p ? ($"{p.Nombre} {p.Apellidos}", p.GrupoId, p.EscuelaId) : (null, 0, 0);
                if (nombre is null || escuelaId != r.EscuelaId) continue;
                result.Add((nombre, db.Grupos.Find(g => g.Id == grupoId), fecha));
            }
            return result;
        }
        api.MapPost("Reportes/RegistrosAlumnos", (RegistrosRequestDto r) =>
            Results.Ok(Registros(r, Persona.Alumno).Select(x => new RegistroAlumnoOut
            { Nombre = x.Nombre, GrupoId = x.Grupo?.Id ?? 0, Grupo = x.Grupo?.NombreGrupo, Turno = x.Grupo?.Turno, Fecha = x.Fecha }).ToList()));
        api.MapPost("Reportes/RegistrosProfesores", (RegistrosRequestDto r) =>
            Results.Ok(Registros(r, Persona.Profesor).Select(x => new RegistroProfesorOut
            { Nombre = x.Nombre, GrupoId = x.Grupo?.Id ?? 0, Grupo = x.Grupo?.NombreGrupo, Turno = x.Grupo?.Turno, Fecha = x.Fecha }).ToList()));
    }
}
