// Stand-in for the cloud backend: one program that serves the gRPC services the clients call and
// the few HTTP endpoints. Usage: Backend [grpcUrl] [httpUrl] [modelFolder]
// (defaults http://localhost:5000, HTTP/2 only, http://localhost:5001, HTTP/1.1, and "models" beside the program).
using Backend;

if (args.Length > 2)
    ModelRepoBackend.Folder = args[2];
var app = BackendHost.Build(args.ElementAtOrDefault(0) ?? "http://localhost:5000", args.ElementAtOrDefault(1) ?? "http://localhost:5001");
app.Run();
