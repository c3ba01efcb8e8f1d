// A short example: calls a few jobs of the dental services through DentalServiceFactory against a running
// backend stand-in. Usage: Example [backendAddress] [modelName] [lowerJaw.obj]
using DentalData.Config;
using DentalServices;
using DentalServices.LegalDoc;
using Exocad.WebPortalClient;
using Solveren.Rpc.Ai.Midassegmentation.V1;

// The first argument overrides the backend address; without it the same local default that
// ApplicationSettings declares applies.
ApplicationSettings.CloudBackendAddress = args.ElementAtOrDefault(0) ?? "http://localhost:5000";
var modelName = args.ElementAtOrDefault(1) ?? "alignmidas";
// Signing in comes first because AuthenticationUtils builds request headers only for a signed-in
// portal user and otherwise throws DentalServiceOperationForbiddenDueToNotLoggedInException.
WebPortalService.Current.SignIn("example-user");
var factory = new DentalServiceFactory();

foreach (var part in await factory.CreateModelRepoService().PullParametersBlob(modelName, "latest", extract: true))
    Console.WriteLine($"{modelName}: {part.Name}, {part.Bytes.Length} bytes");

// Segmentation runs only when a third argument is given; that path is passed both for the mesh and
// as a later argument.
if (args.ElementAtOrDefault(2) is { } jawFile)
{
    var teeth = await factory.CreateMidasSegmentationService().ExecuteSegmentationExtractingTeethAsync(new ToothPartMesh(jawFile, null), false, null, jawFile, MidasQuality.Default);
    // Tooth numbers print in ascending order, so keys 32, 31, 33 print as "31, 32, 33".
    Console.WriteLine($"segmented teeth: {string.Join(", ", teeth.ToothMeshes.Keys.Order())}");
}

// The manager is disposed when the program's top-level code ends.
using var legalDocuments = new LegalDocumentServerMgr(LegalDocumentServerMgr.WebServiceEnvironment.Local);
var documents = await legalDocuments.RequestDocumentsFromServer(new("cad", "generic", "release", "en", "1.0", 1, "any", "gmbh", [LegalDocType.Eula]));
Console.WriteLine($"legal documents: {documents.Status} (the stand-in's token is not signed with the built-in key)");
