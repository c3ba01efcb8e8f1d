using System.Drawing;
using DentalConfig;
using DentalData.Config;
using DentalData.SmileDesign;
using welnodor.Maintenance;
using Solveren.Rpc;
using Solveren.Rpc.Ai.Imagefeaturedetection.V1;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Core.Utils;
using ImageFeatureDetectionDotNet.SmileDesign;
using Hash = Solveren.Rpc.Hash;
using Point = System.Drawing.Point;

namespace DentalServices.Remote
{
    /// <summary>
    /// Detects eye and mouth positions by uploading each face image once to the server cache. The
    /// alignment matrix itself is computed by a local detector, which is fed the positions the
    /// server returned.
    /// </summary>
    internal class RemoteImageFeatureDetectionService : RemoteDentalService, IImageFeatureDetectionService
    {
        /// <summary>
        /// Helper object for local image feature detection.
        /// </summary>
        private readonly FeatureDetector _detector;

        /// <summary>
        /// The gRPC client of the image feature detection service.
        /// </summary>
        private readonly ImageFeatureDetectionService.ImageFeatureDetectionServiceClient _client;

        /// <summary>
        /// Set only after the detector has been disposed.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Set before the detector is disposed, so a repeated Dispose call made during disposal
        /// returns at once.
        /// </summary>
        private bool _isDisposeStarted;

        /// <summary>
        /// Serializes only the matrix computation on the shared detector, not the Set calls that
        /// prepare its inputs.
        /// </summary>
        private readonly object _monitor = new object();

        /// <summary>
        /// Whether the service has been disposed.
        /// </summary>
        public bool IsDisposed => _detector is null || _isDisposed;

        /// <summary/>
        private RemoteImageFeatureDetectionService(
            Func<CallInvoker> invokerProvider, IDentalServiceOwner owner, FeatureDetector detector)
            : base(invokerProvider, owner)
        {
            _client = CreateRpcClient(
                invoker => new ImageFeatureDetectionService.ImageFeatureDetectionServiceClient(invoker));
            _detector = detector;
        }

        /// <summary/>
        public static async Task<IImageFeatureDetectionService> ForInvokerAsync(Func<CallInvoker> invokerProvider,
            IDentalServiceOwner owner)
        {
            // The owner is passed through to the base class unchecked.
            if (invokerProvider is null)
                throw new ArgumentNullException(nameof(invokerProvider));

            // The model file is checked before any load, so a missing or blank path fails here
            // with the path in the message.
            string modelPath = ApplicationSettings.SmileDesignDetectionModelFileNameFullPath;
            if (string.IsNullOrWhiteSpace(modelPath) || !File.Exists(modelPath))
                throw new FileNotFoundException($"SmileDesignDetectionModelFileNameFullPathFileNotFound(FileName=\"{modelPath}\")");

            // Together with the event after the load, this brackets the model load, so a start
            // without a matching done shows where loading stopped.
            ErrorReporting.AddSessionEvent($"SmileDesignDetectionModelFileNameCreateAsync(FileName=\"{modelPath}\")");

            var detector =  await FeatureDetector.CreateAsync(modelPath);
            if (detector is null)
                throw new NullReferenceException($"{nameof(FeatureDetector)}.{nameof(FeatureDetector.CreateAsync)} returned null");

            ErrorReporting.AddSessionEvent($"SmileDesignDetectionModelFileNameCreateAsyncDone(FileName=\"{modelPath}\")");
            
            // Construction is private: this factory is the only path, and it guarantees a non-null
            // detector.
            return new RemoteImageFeatureDetectionService(invokerProvider, owner, detector);
        }

        /// <summary/>
        public async Task<Point> DetectLeftEye(IFaceImage faceImage, CancellationToken cancellationToken,
            string requestReasonDescription)
        {
            // Authenticate with the server. Should this throw an Exception, it gets shown to the user in DentalCAD, so we allow it to bubble up.
            var authHeaders =
                await AuthenticationUtils.AuthenticateOperation(OperationIds.ImageFeatureDetectionDetectFeatures,
                    Owner.RemoteAddress, CurrentRequestReason, CurrentUseCaseId, cancellationToken);

            var requestReason = new ServiceRequestReason(requestReasonDescription);
            SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{nameof(RemoteImageFeatureDetectionService)}_{nameof(DetectLeftEye)}");
            // There is no matching Finished event when the call below throws.
            ErrorReporting.AddSessionEventForDentalCADRPC("Execute", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "DetectLeftEye", CurrentUseCaseId, requestReason?.ToSessionEventString());

            // With false, an image that already has a key is returned as is, without asking the
            // server, so only the first call per image uploads.
            var cachedImage = await CacheImage(faceImage, false, cancellationToken, requestReason, authHeaders);
            // These are the features from the upload, reused by every later call on the same
            // image.
            var features = cachedImage.Features;

            ErrorReporting.AddSessionEventForDentalCADRPC("Finished", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "DetectLeftEye", CurrentUseCaseId, requestReason?.ToSessionEventString());

            return new(features.LeftEyePosition.X, features.LeftEyePosition.Y);
        }

        /// <summary/>
        public async Task<Point> DetectRightEye(IFaceImage faceImage, CancellationToken cancellationToken,
            string requestReasonDescription)
        {
            // Authenticate with the server. Should this throw an Exception, it gets shown to the user in DentalCAD, so we allow it to bubble up.
            var authHeaders =
                await AuthenticationUtils.AuthenticateOperation(OperationIds.ImageFeatureDetectionDetectFeatures,
                    Owner.RemoteAddress, CurrentRequestReason, CurrentUseCaseId, cancellationToken);

            var requestReason = new ServiceRequestReason(requestReasonDescription);
            SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{nameof(RemoteImageFeatureDetectionService)}_{nameof(DetectRightEye)}");
            ErrorReporting.AddSessionEventForDentalCADRPC("Execute", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "DetectRightEye", CurrentUseCaseId, requestReason?.ToSessionEventString());

            var cachedImage = await CacheImage(faceImage, false, cancellationToken, requestReason, authHeaders);
            var features = cachedImage.Features;

            ErrorReporting.AddSessionEventForDentalCADRPC("Finished", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "DetectRightEye", CurrentUseCaseId, requestReason?.ToSessionEventString());

            return new(features.RightEyePosition.X, features.RightEyePosition.Y);
        }

        /// <summary/>
        public async Task<Point[]> DetectMouth(IFaceImage faceImage, CancellationToken cancellationToken,
            string requestReasonDescription)
        {
            // Authenticate with the server. Should this throw an Exception, it gets shown to the user in DentalCAD, so we allow it to bubble up.
            var authHeaders =
                await AuthenticationUtils.AuthenticateOperation(OperationIds.ImageFeatureDetectionDetectFeatures,
                    Owner.RemoteAddress, CurrentRequestReason, CurrentUseCaseId, cancellationToken);

            var requestReason = new ServiceRequestReason(requestReasonDescription);
            SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{nameof(RemoteImageFeatureDetectionService)}_{nameof(DetectMouth)}");
            ErrorReporting.AddSessionEventForDentalCADRPC("Execute", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "DetectMouth", CurrentUseCaseId, requestReason?.ToSessionEventString());

            var cachedImage = await CacheImage(faceImage, false, cancellationToken, requestReason, authHeaders);
            var features = cachedImage.Features;

            ErrorReporting.AddSessionEventForDentalCADRPC("Finished", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "DetectMouth", CurrentUseCaseId, requestReason?.ToSessionEventString());

            // The points keep the server's order, and an empty region gives an empty array.
            return [.. features.MouthRegion.Select(pt => new Point(pt.X, pt.Y))];
        }

        /// <summary/>
        public async Task<double[]?> ComputeAlignmentMatrix(IFaceImage smileImage,
            IFaceImage retractedImage, CancellationToken cancellationToken, string requestReasonDescription)
        {
            // The local detector works on a copy, so the caller's bitmap is not handed to it. The
            // cast is needed because Clone returns object.
            var imgChangedSmile = new FeatureDetector.FaceImage((Bitmap)smileImage.Bitmap.Clone());
            (int eyeWidth, int eyeHeight) = (0, 0);
            // The local eye call runs before the Set calls below, which then apply the server's
            // positions to the same copy.
            _detector.GetLeftEye(imgChangedSmile, ref eyeWidth, ref eyeHeight);

            // These three calls share one cached upload, and each one authenticates separately.
            Point leftEye = await DetectLeftEye(smileImage, cancellationToken, requestReasonDescription);
            Point rightEye = await DetectRightEye(smileImage, cancellationToken, requestReasonDescription);
            Point[] mouthSmile = await DetectMouth(smileImage, cancellationToken, requestReasonDescription);
            _detector.SetLeftEye(imgChangedSmile, leftEye.X, leftEye.Y);
            _detector.SetRightEye(imgChangedSmile, rightEye.X, rightEye.Y);
            // The server points are converted to the detector's point type, and their count is
            // passed explicitly.
            var pointsSmile = mouthSmile.Select(pt => new FeatureDetector.Point(pt.X, pt.Y)).ToArray();
            _detector.SetMouth(imgChangedSmile, pointsSmile, pointsSmile.Length);

            // The retracted image goes through the same steps. eyeWidth and eyeHeight still hold
            // whatever the smile call left in them.
            var imgChangedRetracted = new FeatureDetector.FaceImage((Bitmap)retractedImage.Bitmap.Clone());
            _detector.GetLeftEye(imgChangedRetracted, ref eyeWidth, ref eyeHeight);
            leftEye = await DetectLeftEye(retractedImage, cancellationToken, requestReasonDescription);
            rightEye = await DetectRightEye(retractedImage, cancellationToken, requestReasonDescription);
            Point[] mouthRetracted = await DetectMouth(retractedImage, cancellationToken, requestReasonDescription);
            _detector.SetLeftEye(imgChangedRetracted, leftEye.X, leftEye.Y);
            _detector.SetRightEye(imgChangedRetracted, rightEye.X, rightEye.Y);
            var pointsRetracted = mouthRetracted.Select(pt => new FeatureDetector.Point(pt.X, pt.Y)).ToArray();
            _detector.SetMouth(imgChangedRetracted, pointsRetracted, pointsRetracted.Length);

            // Exceptions from the Detect calls above are outside this try and propagate to the
            // caller.
            lock (_monitor)
            {
                try
                {
                    return _detector.GetAlignmentMatrix(imgChangedSmile, imgChangedRetracted);
                }
                catch (OperationCanceledException)
                {
                    // Only cancellation raised inside the matrix computation becomes null;
                    // cancellation during the Detect calls above throws.
                    return null;
                }
                catch (ImageFeatureException ex)
                {
                    // Computation of the matrix was not possible despite all detected face features.
                    ErrorReporting.AddSessionEvent(
                        $"SmileDetectionContext{nameof(ComputeAlignmentMatrix)}FailedWithImageFeatureException(RequestReasonDescription={requestReasonDescription}, Exception={ex.Message}");
                    // A feature failure is logged as a session event only, not reported as a
                    // crash.
                    return null;
                }
                catch (Exception ex)
                {
                    // Any other failure is reported but still returns null, so callers see the
                    // same null for every kind of failure.
                    ErrorReporting.HandleException(new Exception("ComputeAlignmentMatrixCrash", ex));
                    return null;
                }
            }
        }

        /// <summary/>
        public IFaceImage CreateFaceImage(Bitmap bitmap, string fileName, CancellationToken cancellationToken,
            string requestReasonDescription)
        {
            // The image is JPEG-encoded here, synchronously; nothing is sent until a Detect call.
            return new RemoteFaceImage(bitmap, fileName);
        }

        /// <summary>
        /// An object of this class holds image data needed for the remote feature detection computations, plus a unique hash value to identify it in the cache.
        /// </summary>
        private class RemoteFaceImage : IFaceImage
        {
            public RemoteFaceImage(Bitmap bitmap, string originalFileName)
            {
                Bitmap = bitmap;
                OriginalFileName = originalFileName;

                // The format property must match the encoding below, because it is sent along with
                // these bytes.
                ImageFormat = ImageFormat.Jpeg;
                using var memStream = new MemoryStream();
                bitmap.Save(memStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                // The server receives this lossy re-encoding, not the original file bytes.
                BitmapData = memStream.ToArray();
            }

            /// <inheritdoc/>
            public byte[] BitmapData { get; }

            /// <inheritdoc/>
            public Bitmap Bitmap { get; }

            /// <inheritdoc/>
            public ImageFormat ImageFormat { get; }

            /// <inheritdoc/>
            public string OriginalFileName { get; }

            /// <summary>
            /// The size comes from the bitmap, not from the encoded bytes.
            /// </summary>
            public int Width => Bitmap.Width;

            public int Height => Bitmap.Height;

            /// <summary>
            /// Key of the image in the server cache, if it has been uploaded.
            /// </summary>
            public Hash? Key { get; set; }

            /// <summary>
            /// Features computed by the server for this image.
            /// </summary>
            public ImageFeatures Features { get; set; }

            /// <summary>
            /// The bitmap stays owned by whoever created it; disposing this wrapper leaves it
            /// untouched.
            /// </summary>
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Pushes an image to the service's cache, unless the image already has a key for the cache.
        /// The upload returns the image's cache key and its features, which are stored in the image.
        /// </summary>
        /// <param name="faceImage">Image to be uploaded.</param>
        /// <param name="insistOnRemoteExistence">
        /// Determines whether the service should check with the server that an image with a key still exists in the server cache,
        /// and upload it again if it does not.
        /// </param>
        /// <param name="cancellationToken"/>
        /// <returns>The image, with its cache key and features set.</returns>
        private async Task<RemoteFaceImage> CacheImage(IFaceImage faceImage, bool insistOnRemoteExistence,
            CancellationToken cancellationToken, ServiceRequestReason? requestReason,
            KeyValuePair<string, string>[] authHeaders)
        {
            // Only images made by CreateFaceImage of this service type carry the key and feature
            // slots needed here.
            if (faceImage is not RemoteFaceImage remoteImg)
                throw new ArgumentException($"image must be of type {typeof(RemoteFaceImage)}",
                    nameof(faceImage));

            if (remoteImg.Key is not null)
            {
                if (insistOnRemoteExistence)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC($"ImageCacheQuery({remoteImg.OriginalFileName})", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "CacheImage", CurrentUseCaseId, requestReason?.ToSessionEventString());

                    // The key is checked remotely only when asked, since the server may have
                    // evicted the image.
                    var findResult = await _client.FindImageAsync(new FindImageRequest()
                    {
                        ImageKey = remoteImg.Key.ToString()
                    }, Util.GenerateMetadata(authHeaders), cancellationToken: cancellationToken);

                    // On a hit, the key and features from the earlier upload stay unchanged.
                    if (findResult.ImageFound)
                    {
                        ErrorReporting.AddSessionEventForDentalCADRPC($"ImageCacheHit({remoteImg.OriginalFileName})", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "CacheImage", CurrentUseCaseId, requestReason?.ToSessionEventString());

                        return remoteImg;
                    }

                    ErrorReporting.AddSessionEventForDentalCADRPC($"ImageCacheMiss({remoteImg.OriginalFileName})", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "CacheImage", CurrentUseCaseId, requestReason?.ToSessionEventString());
                }
                else
                {
                    return remoteImg;
                }
            }

            ErrorReporting.AddSessionEventForDentalCADRPC($"ImageCacheUpload({remoteImg.OriginalFileName})", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "CacheImage", CurrentUseCaseId, requestReason?.ToSessionEventString());

            // If the image is not in the remote cache OR we don't have a key yet, then upload the image to the server.
            var uploadResult = await UploadImage(remoteImg, cancellationToken, requestReason);
            // Key and features are replaced together, so they always describe the same upload.
            remoteImg.Key = new Hash(uploadResult.ImageKey);
            remoteImg.Features = uploadResult.Features;
            return remoteImg;
        }

        /// <summary>
        /// Uploads Image <paramref name="image"/> to the server cache.
        /// </summary>
        /// <param name="image">Image to upload to the remote cache.</param>
        /// <param name="cancellationToken">CancellationToken to cancel the upload.</param>
        /// <param name="requestReason">Reason of the request, for session events.</param>
        /// <returns>The response of the server, with the image key and the image features.</returns>
        /// <exception cref="RpcException">
        /// Thrown if the backend could not process the request, e.g. because of a malformed image.
        /// </exception>
        private async Task<PushImageResponse> UploadImage(
            RemoteFaceImage image,
            CancellationToken cancellationToken,
            ServiceRequestReason? requestReason)
        {
            // Authenticate with the server. Should this throw an Exception, it gets shown to the user in DentalCAD, so we allow it to bubble up.
            var authHeaders =
                await AuthenticationUtils.AuthenticateOperation(OperationIds.ImageFeatureDetectionPushImage,
                    Owner.RemoteAddress, CurrentRequestReason, CurrentUseCaseId, cancellationToken);

            SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_{nameof(UploadImage)}");
            ErrorReporting.AddSessionEventForDentalCADRPC("UploadImage", false, "T:\\J\\ws\\elivery_release3.3_2\\DentalCADDevelopment\\DentalCAD\\DentalServices\\Remote\\RemoteImageFeatureDetectionService.cs", "UploadImage", CurrentUseCaseId, requestReason?.ToSessionEventString());

            // Two request shapes are used, one with file name and format alongside the bytes and
            // one with bytes only. UnsafeWrap does not copy, so the chunk arrays must not change
            // until they are written.
            var rpcStream = Util.ProduceMessageStream(image.BitmapData, Util.BlobChunkSize,
                p => new PushImageRequest()
                {
                    ImagePart = UnsafeByteOperations.UnsafeWrap(p),
                    OriginalFileName = image.OriginalFileName,
                    ImageFormat = image.ImageFormat
                },
                p => new PushImageRequest { ImagePart = UnsafeByteOperations.UnsafeWrap(p) });

            // The request stream is closed once all chunks are written, then the single response is awaited.
            using var rpc = _client.PushImage(Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
            // If any step here throws, disposing the call at method end ends it.
            await rpc.RequestStream.WriteAllAsync(rpcStream, cancellationToken);
            await rpc.RequestStream.CompleteAsync();
            return await rpc.ResponseAsync;
        }

        /// <summary/>
        public void Dispose()
        {
            // Repeated calls, and calls after disposal has begun, return without touching the
            // detector.
            if (_detector is null || _isDisposeStarted || _isDisposed)
                return;
            _isDisposeStarted = true;

            // Once the detector is disposed, IsDisposed reports true and the matrix computation
            // can no longer be used.
            _detector?.Dispose();
            _isDisposed = true;
        }
    }
}
