/*
 * Starts the backend once for every test class in the "backend" collection. InitializeAsync takes
 * a free loopback port for gRPC, builds the web application on that address and the fixed
 * legal-documents address, then starts it. Test classes read GrpcAddress to aim the client at it,
 * and DisposeAsync stops it.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;

namespace DentalServices.Tests;

/// <summary> Runs the backend stand-in in the test process: gRPC on a free loopback port, legal documents on 5001. </summary>
public sealed class BackendFixture : IAsyncLifetime
{
    public WebApplication App { get; private set; }
    public string GrpcAddress { get; private set; }

    public async Task InitializeAsync()
    {
        GrpcAddress = $"http://localhost:{FreePort()}";
        App = Backend.BackendHost.Build(GrpcAddress, "http://localhost:5001");
        await App.StartAsync();
    }

    public async Task DisposeAsync() => await App.DisposeAsync();

    /// <summary>
    /// Binding to port 0 makes the OS choose an unused port; the listener is stopped so the backend
    /// can bind that port itself.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

[CollectionDefinition(Name)]
public class BackendCollection : ICollectionFixture<BackendFixture>
{
    public const string Name = "backend";
}
