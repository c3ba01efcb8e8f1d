/*
 * Tests model-repository downloads against the backend fixture, which serves zip files from a
 * temporary folder laid out as model/version.zip. It checks version resolution, extracted versus
 * packed blobs, and the remote model loaders built on DentalService.Invoke. It also checks how
 * Invoke turns gRPC failures and a signed-out user into service exceptions.
 */
using System.IO.Compression;
using Backend;
using DentalData.Config;
using DentalServices.Remote;
using Grpc.Core;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class ModelRepoTests
{
    public ModelRepoTests(BackendFixture backend)
    {
        ApplicationSettings.CloudBackendAddress = backend.GrpcAddress;
        WebPortalService.Current.SignIn("tester");
        // Each test gets a fresh repository folder, filled before the backend is asked for
        // anything.
        ModelRepoBackend.Folder = Directory.CreateTempSubdirectory().FullName;
        Zip("alignmidas/3.zip", ("weights.bin", "three"));
        Zip("alignmidas/12.zip", ("weights.bin", "twelve"), ("config/params.json", "{}"));
        Zip("alignmidas/beta.zip", ("weights.bin", "beta"));
        Zip("ct-to-mesh-alignment/1.zip", ("ara.bin", "ara"));
        Zip("ct-jawbone-segmentation/2.zip", ("bsf.bin", "bsf"));
    }

    static void Zip(string path, params (string Name, string Text)[] entries)
    {
        var file = Path.Combine(ModelRepoBackend.Folder, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        using var zip = ZipFile.Open(file, ZipArchiveMode.Create);
        foreach (var (name, text) in entries)
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                writer.Write(text);
    }

    /// <summary>
    /// Decodes a blob part's bytes as UTF-8 text.
    /// </summary>
    static string Text(BlobPart part) => System.Text.Encoding.UTF8.GetString(part.Bytes.Span);

    [Fact]
    public async Task PullsBlobsThroughTheFactory()
    {
        var service = new DentalServiceFactory().CreateModelRepoService();

        // latest resolves to 12, not 3, so versions compare as numbers rather than as text. With
        // extract, the zip entries come back as parts sorted by name.
        var latest = await service.PullParametersBlob("alignmidas", "latest", extract: true);
        Assert.Equal(["config/params.json", "weights.bin"], latest.Select(p => p.Name));
        Assert.Equal("twelve", Text(latest[1]));

        var packed = await service.PullParametersBlob("alignmidas", "beta");
        // Without extract the blob is the zip file, byte for byte.
        Assert.Equal(await File.ReadAllBytesAsync(Path.Combine(ModelRepoBackend.Folder, "alignmidas/beta.zip")), packed.ToArray());

        // An empty model name is refused with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => service.PullParametersBlob("", null, false));
    }

    [Fact]
    public async Task LoadersGoThroughDentalServiceInvoke()
    {
        // The auto-registration loader returns its model as the packed zip, while the bone filter
        // loader returns the extracted parts.
        Assert.Equal(await File.ReadAllBytesAsync(Path.Combine(ModelRepoBackend.Folder, "ct-to-mesh-alignment/1.zip")),
            (await RemoteAutoRegistrationAlgorithmService.LoadRemoteModel("test", CancellationToken.None)).ToArray());
        Assert.Equal("bsf"u8.ToArray(), (await RemoteBoneSenseFilterService.LoadRemoteModel("test", CancellationToken.None)).Single().ToArray());

        Directory.Delete(Path.Combine(ModelRepoBackend.Folder, "ct-jawbone-segmentation"), true);
        // Once the model folder is gone, the bone filter loader yields no parts instead of
        // throwing.
        Assert.Empty(await RemoteBoneSenseFilterService.LoadRemoteModel("test", CancellationToken.None));
    }

    [Fact]
    public async Task FailuresAreTranslated()
    {
        var notFound = await Assert.ThrowsAsync<DentalServiceException>(() => DentalService.Invoke(
            factory => factory.CreateModelRepoService(), service => service.PullParametersBlob("unknown", null, false),
            OperationIds.ModelRepoPullParameters.Value, new ServiceRequestReason("test"), CancellationToken.None));
        // Invoke wraps the backend's NotFound in DentalServiceException, keeping the RpcException
        // as inner exception and naming the operation.
        Assert.Equal(StatusCode.NotFound, Assert.IsType<RpcException>(notFound.InnerException).StatusCode);
        Assert.Equal(OperationIds.ModelRepoPullParameters, notFound.OperationId);

        WebPortalService.Current.SignOut();
        try
        {
            await Assert.ThrowsAsync<DentalServiceOperationForbiddenDueToNotLoggedInException>(() => DentalService.Invoke(
                factory => factory.CreateModelRepoService(), service => service.PullParametersBlob("alignmidas", null, false),
                OperationIds.ModelRepoPullParameters.Value, new ServiceRequestReason("test"), CancellationToken.None));
        }
        finally
        {
            // Signing back in keeps later tests in the shared collection signed in, even when the
            // assertion fails.
            WebPortalService.Current.SignIn("tester");
        }
    }
}
