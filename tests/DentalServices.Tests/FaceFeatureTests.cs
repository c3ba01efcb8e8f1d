/*
 * Drives the face-feature detector in the backend fixture with drawn faces. It checks eye centres,
 * mouth corners and the alignment of two shifted faces, then how missing features and a missing
 * model file show up. Each face is saved as PNG, read back and wrapped by CreateFaceImage before
 * any detection call.
 */
using System.Drawing;
using System.Drawing.Imaging;
using DentalConfig;
using DentalData.Config;
using Grpc.Core;
using ImageFeatureDetectionDotNet.SmileDesign;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class FaceFeatureTests
{
    readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public FaceFeatureTests(BackendFixture backend)
    {
        // Detection calls go to the fixture's gRPC endpoint, so the address and sign-in are set
        // before each test.
        ApplicationSettings.CloudBackendAddress = backend.GrpcAddress;
        WebPortalService.Current.SignIn("tester");
    }

    /// <summary> A white PNG file with black eyes and mouth, moved by (d, d), read back. The boxes lie on the 16-pixel grid, so JPEG keeps their edges. </summary>
    Bitmap Face(string name, int d, bool eyes = true, bool mouth = true)
    {
        var file = Path.Combine(_folder, name + ".png");
        using (var bitmap = new Bitmap(256, 192))
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(Color.White);
            if (eyes)
                graphics.FillRectangles(Brushes.Black, [new(32 + d, 32 + d, 32, 16), new(192 + d, 32 + d, 32, 16)]);
            if (mouth)
                graphics.FillRectangle(Brushes.Black, 96 + d, 128 + d, 64, 32);
            bitmap.Save(file, ImageFormat.Png);
        }
        return new Bitmap(file);
    }

    [Fact]
    public async Task DetectsFeaturesAndAlignsThroughTheFactory()
    {
        using var service = await new DentalServiceFactory().CreateImageFeatureDetectionService();
        var smile = service.CreateFaceImage(Face("smile", 0), "smile.png", default, "test");
        var retracted = service.CreateFaceImage(Face("retracted", 16), "retracted.png", default, "test");

        Assert.Equal(new Point(48, 40), await service.DetectLeftEye(smile, default, "test"));
        Assert.Equal(new Point(208, 40), await service.DetectRightEye(smile, default, "test"));
        // Corners are inclusive pixel positions: 96 + 64 - 1 = 159 and 128 + 32 - 1 = 159.
        Assert.Equal([new(96, 128), new(159, 128), new(159, 159), new(96, 159)], await service.DetectMouth(smile, default, "test"));
        var matrix = await service.ComputeAlignmentMatrix(smile, retracted, default, "test");
        // The retracted face is drawn 16 pixels further right and down, so the row-major 3x3
        // matrix is a translation of -16 on both axes; rounding to nine digits hides
        // floating-point noise.
        Assert.Equal([1, 0, -16, 0, 1, -16, 0, 0, 1], matrix.Select(v => Math.Round(v, 9)));
    }

    [Fact]
    public async Task FailuresOfTheDetector()
    {
        using var service = await new DentalServiceFactory().CreateImageFeatureDetectionService();
        var smile = service.CreateFaceImage(Face("smile", 0), "smile.png", default, "test");

        var noMouth = service.CreateFaceImage(Face("no-mouth", 16, mouth: false), "no-mouth.png", default, "test");
        Assert.Empty(await service.DetectMouth(noMouth, default, "test"));
        // When the second image has no mouth, alignment returns null and leaves only a session
        // event behind.
        Assert.Null(await service.ComputeAlignmentMatrix(smile, noMouth, default, "test"));
        Assert.Contains(ErrorReporting.SessionEvents, e => e.StartsWith("SmileDetectionContextComputeAlignmentMatrixFailedWithImageFeatureException"));

        var blank = service.CreateFaceImage(Face("blank", 0, eyes: false), "blank.png", default, "test");
        // Without eyes the detector fails as gRPC InvalidArgument, and alignment with the blank
        // image as first argument throws ImageFeatureException rather than returning null.
        Assert.Equal(StatusCode.InvalidArgument, (await Assert.ThrowsAsync<RpcException>(() => service.DetectLeftEye(blank, default, "test"))).StatusCode);
        await Assert.ThrowsAsync<ImageFeatureException>(() => service.ComputeAlignmentMatrix(blank, smile, default, "test"));

        var shippedModel = ApplicationSettings.SmileDesignDetectionModelFileNameFullPath;
        // A model path that does not exist makes service creation throw FileNotFoundException; the
        // shipped path is then restored for later tests.
        ApplicationSettings.SmileDesignDetectionModelFileNameFullPath = Path.Combine(_folder, "missing.model");
        await Assert.ThrowsAsync<FileNotFoundException>(() => new DentalServiceFactory().CreateImageFeatureDetectionService());
        ApplicationSettings.SmileDesignDetectionModelFileNameFullPath = shippedModel;
    }
}
