// Part of the cloud-backend stand-in: SmileVid, videos kept in memory (nothing is rendered).
using System.Collections.Concurrent;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Solveren.Rpc.Restoplan;
using Solveren.Rpc.Smilevid.V1;

namespace Backend;

/// <summary>
/// The SmileVid service: the bite operations of <see cref="PatientStore"/> (shared with the ortho service), restoratives
/// with their gingivae, and videos. An upload (a video/* content type) is kept in memory under a new id and served at
/// GET /smilevid/videos/{id}; generating renders nothing: it records a finished job for the uploaded video and answers
/// its address. The video calls name a patient by its backend id or by its initial id.
/// </summary>
public class SmileVidBackend : SmileVidService.SmileVidServiceBase
{
    record Video(string PatientIid, byte[] Data, string ContentType);

    static readonly ConcurrentDictionary<string, Video> Videos = new();
    /// <summary> Generated videos: request id to video id. </summary>
    static readonly ConcurrentDictionary<string, string> Jobs = new();
    static readonly ConcurrentDictionary<string, string> LatestVideo = new(), LatestRequest = new();

    public static void Map(WebApplication app) => app.MapGet("/smilevid/videos/{videoId}", (string videoId) =>
        Videos.TryGetValue(videoId, out var video) ? Results.Bytes(video.Data, video.ContentType) : Results.NotFound());

    /// <summary> The patient with the backend id, else the one with that initial id; NotFound for neither. </summary>
    static PatientStore.Patient Patient(Iid iid)
        => PatientStore.FindPatient(new FindPatientRequest { PatientId = new PatientId { Id = iid?.Id ?? "" } }) is { Found: true } found ? PatientStore.Get(found.Iid) : PatientStore.Get(iid);

    public override Task<IidMessage> PushInitialBite(PushInitialBiteRequest request, ServerCallContext context) => Task.FromResult(PatientStore.PushInitialBite(request));

    public override async Task<Empty> PushBite(IAsyncStreamReader<PushBiteRequest> requestStream, ServerCallContext context)
    {
        await PatientStore.PushBite(requestStream);
        return new Empty();
    }

    public override Task<Empty> PushBiteChanges(PushBiteChangesRequest request, ServerCallContext context)
    {
        PatientStore.PushBiteChanges(request);
        return Task.FromResult(new Empty());
    }

    public override Task PullBite(PullBiteRequest request, IServerStreamWriter<PullBiteResponse> responseStream, ServerCallContext context) => PatientStore.PullBite(request, responseStream);

    public override Task PullSegmentedBite(PullSegmentedBiteRequest request, IServerStreamWriter<PullSegmentedBiteResponse> responseStream, ServerCallContext context) => PatientStore.PullSegmentedBite(request, responseStream);

    public override Task<CompletedOperationStepsResponse> GetCompletedOperationSteps(IidMessage request, ServerCallContext context) => Task.FromResult(PatientStore.GetCompletedOperationSteps(request));

    public override Task<FindPatientResponse> FindPatient(FindPatientRequest request, ServerCallContext context) => Task.FromResult(PatientStore.FindPatient(request));

    /// <summary> The gingivae sent must be in the mesh store, as the restoratives' meshes. </summary>
    public override Task<Empty> PushRestorativeObjects(PushRestorativeObjectsRequest request, ServerCallContext context)
    {
        if (request.UpperJawGingivaMeshKey != null)
            MeshStore.Get(request.UpperJawGingivaMeshKey);
        if (request.LowerJawGingivaMeshKey != null)
            MeshStore.Get(request.LowerJawGingivaMeshKey);
        PatientStore.PushRestoratives(request.Iid, request.RestorativeObjects, request.NonMovableTeeth);
        return Task.FromResult(new Empty());
    }

    /// <summary> The video in parts; the first part names the patient, the length (0: unknown) and the content type. </summary>
    public override async Task<UploadVideoResponse> UploadVideo(IAsyncStreamReader<UploadVideoRequest> requestStream, ServerCallContext context)
    {
        UploadVideoRequest first = null;
        using var data = new MemoryStream();
        await foreach (var part in requestStream.ReadAllAsync())
        {
            first ??= part;
            part.BlobPart.WriteTo(data);
        }
        if (first == null || data.Length == 0)
            throw new RpcException(new Status(StatusCode.InvalidArgument, "no video was sent"));
        if (first.BlobLength != 0 && first.BlobLength != data.Length)
            throw new RpcException(new Status(StatusCode.InvalidArgument, $"{data.Length} bytes were sent, {first.BlobLength} announced"));
        if (!first.ContentType.StartsWith("video/"))
            throw new RpcException(new Status(StatusCode.InvalidArgument, $"\"{first.ContentType}\" is not a video content type"));
        var patient = Patient(first.Iid);
        var videoId = Guid.NewGuid().ToString("N");
        Videos[videoId] = new Video(patient.Iid, data.ToArray(), first.ContentType);
        LatestVideo[patient.Iid] = videoId;
        return new UploadVideoResponse { VideoId = videoId };
    }

    static readonly (string Name, Func<ValidateVideoRequest, bool> Valid, PropertyError.Types.ValueRange Range)[] VideoRules =
    [
        ("video_width", r => r.VideoWidth is >= 640 and <= 3840, Integer(640, 3840)),
        ("video_height", r => r.VideoHeight is >= 480 and <= 3840, Integer(480, 3840)),
        ("file_size", r => r.FileSize is > 0 and <= 500_000_000, Integer(1, 500_000_000)),
        ("video_file_format", r => r.VideoFileFormat is "mp4" or "mov" or "avi" or "mkv", Enum("mp4", "mov", "avi", "mkv")),
        ("fps", r => r.Fps is >= 24 and <= 60, Integer(24, 60)),
        ("video_file_encoding", r => r.VideoFileEncoding is "h264" or "hevc", Enum("h264", "hevc")),
        ("video_duration_seconds", r => r.VideoDurationSeconds is >= 3 and <= 60, Integer(3, 60)),
        ("video_duration_seconds_exact", r => !r.HasVideoDurationSecondsExact || r.VideoDurationSecondsExact is >= 3 and <= 60,
            new PropertyError.Types.ValueRange { Float = new PropertyError.Types.FloatRange { Min = 3, Max = 60 } }),
    ];

    static PropertyError.Types.ValueRange Integer(int min, int max) => new() { Integer = new PropertyError.Types.IntegerRange { Min = min, Max = max } };

    static PropertyError.Types.ValueRange Enum(params string[] values) => new() { Enum = new PropertyError.Types.EnumRange { Values = { values } } };

    /// <summary> Each property outside its range is an error with the range. </summary>
    public override Task<ValidateVideoResponse> ValidateVideo(ValidateVideoRequest request, ServerCallContext context)
    {
        var response = new ValidateVideoResponse();
        response.Errors.AddRange(VideoRules.Where(rule => !rule.Valid(request)).Select(rule => new PropertyError { PropertyName = rule.Name, AllowedRange = rule.Range }));
        response.IsValid = response.Errors.Count == 0;
        return Task.FromResult(response);
    }

    /// <summary> The named video of the patient, else the patient's latest; a finished job whose address is the video's. </summary>
    public override Task<GenerateVideoResponse> GenerateVideo(GenerateVideoRequest request, ServerCallContext context)
    {
        var patient = Patient(request.Iid);
        var videoId = request.HasVideoId ? request.VideoId : LatestVideo.GetValueOrDefault(patient.Iid);
        if (videoId == null || !Videos.TryGetValue(videoId, out var video) || video.PatientIid != patient.Iid)
            throw new RpcException(new Status(StatusCode.NotFound, $"no video \"{videoId}\" of the patient"));
        var requestId = Guid.NewGuid().ToString("N");
        Jobs[requestId] = videoId;
        LatestRequest[patient.Iid] = requestId;
        var http = context.GetHttpContext().Request;
        return Task.FromResult(new GenerateVideoResponse { RequestId = requestId, VideoUrl = $"{http.Scheme}://{http.Host}/smilevid/videos/{videoId}" });
    }

    public override Task<CaseStatusResponse> GetCaseStatus(IidMessage request, ServerCallContext context)
    {
        var patient = Patient(request.Iid);
        var response = new CaseStatusResponse
        {
            LatestRawVideoId = LatestVideo.GetValueOrDefault(patient.Iid) ?? "",
            LatestRequestId = LatestRequest.GetValueOrDefault(patient.Iid) ?? "",
            HasSimulationVideo = LatestRequest.ContainsKey(patient.Iid)
        };
        lock (patient)
            response.CompletedOperationSteps.AddRange(patient.CompletedSteps);
        return Task.FromResult(response);
    }

    /// <summary> Jobs finish when they are made; a request id the patient has no job under is Unknown. </summary>
    public override Task<JobStatusResponse> GetJobStatus(JobStatusRequest request, ServerCallContext context)
    {
        var patient = Patient(request.Iid);
        var known = Jobs.TryGetValue(request.RequestId, out var videoId) && Videos[videoId].PatientIid == patient.Iid;
        return Task.FromResult(new JobStatusResponse { JobStatus = known ? JobStatusResponse.Types.JobStatus.Complete : JobStatusResponse.Types.JobStatus.Unknown });
    }
}
