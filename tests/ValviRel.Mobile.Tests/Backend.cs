using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ValviRel.Mobile.Helpers;
using ValviRel.StandIn.Server;

namespace ValviRel.Mobile.Tests;

/// <summary>
/// A fresh stand-in server on a free loopback port for each test, and one Azurite for the run.
/// The app's web settings point at both.
/// </summary>
public sealed class Backend : IAsyncDisposable
{
    public const string Alice = "alice.guard@valvirel.test", AlicePassword = "Guard123!";

    /// <summary>
    /// Lazy runs StartAzurite at most once, on the first StartAsync(true); runs without Azurite
    /// never start node.
    /// </summary>
    static readonly Lazy<string> azurite = new(StartAzurite);

    public WebApplication Server { get; private init; }
    public ServerState State => Server.Services.GetRequiredService<ServerState>();

    public static async Task<Backend> StartAsync(bool withAzurite = false)
    {
        var server = StandInServer.Create("http://127.0.0.1:0");
        await server.StartAsync();
        WebHelper.BaseAddress = server.Urls.First() + "/";
        if (withAzurite)
            WebHelper.BlobContainerUrl = server.Services.GetRequiredService<ServerState>().BlobContainerUrl = azurite.Value + "/devstoreaccount1/shift-photos";
        return new Backend { Server = server };
    }

    public ValueTask DisposeAsync() => Server.DisposeAsync();

    /// <summary>
    /// Binding to port 0 yields a free port, which is released at once, so another process could
    /// take it before it is used.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static string StartAzurite()
    {
        var root = AppContext.BaseDirectory;
        // Walks up from the test output folder to the folder holding ValviRel.sln. If none is
        // found, GetDirectoryName reaches null and Path.Combine throws.
        while (!File.Exists(Path.Combine(root, "ValviRel.sln")))
            root = Path.GetDirectoryName(root);
        var port = FreePort();
        var process = Process.Start(new ProcessStartInfo("node",
            $"{root}/.tools/node_modules/azurite/dist/src/blob/main.js --blobHost 127.0.0.1 --blobPort {port} --inMemoryPersistence --skipApiVersionCheck --silent")
        { RedirectStandardOutput = true });
        // DisposeAsync leaves Azurite running, so it is killed at process exit instead.
        AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill();
        // Polls up to 100 times, 100 ms apart (about 10 seconds), until a TCP connect succeeds. If
        // it never does, the URL is still returned.
        for (var i = 0; i < 100; i++, Thread.Sleep(100))
        {
            try { new TcpClient("127.0.0.1", port).Dispose(); break; } catch (SocketException) { }
        }
        return $"http://127.0.0.1:{port}";
    }
}
