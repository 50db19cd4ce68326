// Working replacement for the program's web API: `dotnet run --project stubs/MesApi`
// [--urls http://127.0.0.1:PORT] [--seed FILE]; listens on http://localhost:5080 by default.
MesApi.MesApiServer.Build(args).Run();
