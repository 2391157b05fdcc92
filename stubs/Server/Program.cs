// Stand-in for the real backend: command-line start of the stand-in server.
// Usage: dotnet run --project stubs/Server -- [--port 5080] [--seed path/to/seed.json] [--blob-container URL]
using ValviRel.StandIn.Server;

string Arg(string name) => Array.IndexOf(args, name) is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;

var port = Arg("--port") ?? Environment.GetEnvironmentVariable("STANDIN_PORT") ?? "5080";
var app = StandInServer.Create($"http://127.0.0.1:{port}", Arg("--seed") ?? Environment.GetEnvironmentVariable("STANDIN_SEED"));
var container = Arg("--blob-container") ?? Environment.GetEnvironmentVariable("STANDIN_BLOB_CONTAINER");
if (container != null)
    app.Services.GetRequiredService<ServerState>().BlobContainerUrl = container;

Console.WriteLine($"Stand-in server on http://127.0.0.1:{port}/");
app.Run();
