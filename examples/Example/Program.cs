// A short example: calls a few jobs of the dental services through DentalServiceFactory against a running
// backend stand-in. Usage: Example [backendAddress] [modelName]
using DentalData.Config;
using DentalServices;
using Exocad.WebPortalClient;

ApplicationSettings.CloudBackendAddress = args.ElementAtOrDefault(0) ?? "http://localhost:5000";
var modelName = args.ElementAtOrDefault(1) ?? "alignmidas";
WebPortalService.Current.SignIn("example-user");

var modelRepo = new DentalServiceFactory().CreateModelRepoService();
foreach (var part in await modelRepo.PullParametersBlob(modelName, "latest", extract: true))
    Console.WriteLine($"{modelName}: {part.Name}, {part.Bytes.Length} bytes");
