/*
 * Records holding a video id, or a request id with a URL.
 */
using DentalBaseDotNet;

namespace DentalServices;

public record UploadVideoResult(string VideoId);

public record GenerateVideoResult(string RequestId, Uri VideoUrl);
