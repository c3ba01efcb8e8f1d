/*
 * Wraps SmileVid backend operations, with every instance method making exactly one call through
 * DentalService.Invoke. Each call passes a factory lambda that creates the SmileVid service, a
 * lambda that performs the call, an operation id from OperationIds, the request reason and the
 * cancellation token. All instance methods except GenerateVideo also pass the caller's
 * AuthenticationContext to Invoke. The static AuthorizeOperation obtains such a context from
 * DentalServiceFactory. The class holds no fields, so calls share no state here, and results come
 * back as the service returns them.
 */
using Solveren.Rpc.Restoplan;
using Solveren.Rpc.Smilevid.V1;
using SmileVidService = Solveren.Rpc.Smilevid.V1.SmileVidService;

namespace DentalServices.Application
{
    /// <summary>
    /// Implements the actual calls to the SmileVid backend service.
    /// </summary>
    class SmileVidBackendConnector
    {
        /// <summary>
        /// Sends the lower and then the upper mesh for a patient identified by a plain string,
        /// together with metadata from Messages.AlignMidasSegmentationMetadata, and returns the
        /// PatientId the service yields.
        /// </summary>
        public async Task<PatientId> PushInitialBite(ToothPartMesh inputMeshLower, ToothPartMesh inputMeshUpper,
            string patientId,
            AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            var result = await DentalService.Invoke(factory => factory.CreateSmileVidService(),
                service => service.PushInitialBite(patientId, inputMeshLower, inputMeshUpper,
                    Messages.AlignMidasSegmentationMetadata()),
                OperationIds.SmileVidPushInitialBite.Value, requestReason, authContext, cancelToken);

            return result;
        }

        /// <summary>
        /// Returns Invoke's task without awaiting it, so a failure surfaces when the caller awaits
        /// that task. The stream is passed through and is not disposed here.
        /// </summary>
        public Task PushBite(PatientId patientId, OperationStep operationStep, Stream alfStream,
            AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            return DentalService.Invoke(factory => factory.CreateSmileVidService(),
                service => service.PushBite(patientId, operationStep, alfStream), OperationIds.SmileVidPushBite.Value,
                requestReason, authContext, cancelToken);
        }

        /// <summary>
        /// The third argument to PullBite is always false here, and the pulled bite is returned
        /// unchanged.
        /// </summary>
        public async Task<PullBiteResult> PullBite(PatientId patientId, OperationStep operationStep,
            AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            var result = await DentalService.Invoke(factory => factory.CreateSmileVidService(),
                service => service.PullBite(patientId, operationStep, false),
                OperationIds.SmileVidPullBite.Value, requestReason, authContext, cancelToken);

            return result;
        }

        public async Task<SegmentedJawPair> PullSegmentedBite(PatientId patientId, SegmentedBiteToothShape toothShape,
            AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            // Like PullBite, this passes false for the service's second parameter; toothShape is
            // passed by name.
            var result = await DentalService.Invoke(factory => factory.CreateSmileVidService(),
                service => service.PullSegmentedBite(patientId, false, toothShape: toothShape),
                OperationIds.SmileVidPullSegmentedBite.Value, requestReason, authContext, cancelToken);

            return result;
        }

        public Task PushRestoratives(PatientId patientId,
            IReadOnlyList<RestorativeToothPartMesh> restorativeMeshes,
            IReadOnlyList<int> nonMoveableTeeth,
            ToothPartMesh lowerGingiva,
            ToothPartMesh upperGingiva,
            OperationStep biteStep,
            AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            return DentalService.Invoke(factory => factory.CreateSmileVidService(),
                async service =>
                {
                    await service.PushRestoratives(patientId, restorativeMeshes, nonMoveableTeeth, lowerGingiva,
                        upperGingiva, biteStep);
                }, OperationIds.SmileVidPushRestoratives.Value, requestReason, authContext, cancelToken);
        }

        public async Task ChangeToothNumber(PatientId patientId, IReadOnlyDictionary<int, int> toothNumberRemapping,
            OperationStep operationStep,
            AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            // Calls the service's ChangeToothNumbers with the remapping as given, under the
            // SmileVidPushBiteChanges operation id, which RemoveTeeth also uses.
            await DentalService.Invoke(factory => factory.CreateSmileVidService(),
                service => service.ChangeToothNumbers(patientId, toothNumberRemapping, operationStep),
                OperationIds.SmileVidPushBiteChanges.Value, requestReason,
                authContext, cancelToken);
        }

        public async Task<FindPatientResult> GetPatientId(string patientId,
            AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            // Looks up a patient by its string id through FindPatient and returns the
            // FindPatientResult unchanged.
            var result = await DentalService.Invoke(factory => factory.CreateSmileVidService(),
                service => service.FindPatient(patientId),
                OperationIds.SmileVidGetPatientId.Value, requestReason, authContext, cancelToken);

            return result;
        }

        public async Task<UploadVideoResult> UploadVideo(PatientId patientId, Stream videoStream, int? videoStreamLength,
            string patientEmail, string patientContactInfo, string contentType, AuthenticationContext authContext,
            CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            // All upload arguments, including the nullable stream length, content type and contact
            // details, go unchanged to UploadVideo.
            var result = await DentalService.Invoke(factory => factory.CreateSmileVidService(),
                service =>
                    service.UploadVideo(patientId, videoStream, videoStreamLength, patientEmail, patientContactInfo,
                        contentType),
                OperationIds.SmileVidUploadVideo.Value, requestReason, authContext, cancelToken);

            return result;
        }

        public async Task<GenerateVideoResult> GenerateVideo(PatientId patientId, string videoId,
            string disclaimerLanguage,
            GenerateVideoRequest.Types.PipelineParameters pipelineParameters, float videoDurationsInSeconds,
            PlanningId planningId, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            // No AuthenticationContext is passed here, so this call uses an Invoke overload that
            // takes only the reason and token. The operation step is fixed to SmilevidInput.
            var result = await DentalService.Invoke(factory => factory.CreateSmileVidService(),
                service =>
                    service.GenerateVideo(patientId, videoId, disclaimerLanguage, pipelineParameters,
                        videoDurationsInSeconds, planningId, OperationStep.SmilevidInput),
                OperationIds.SmileVidGenerateVideo.Value, requestReason, cancelToken);

            return result;
        }

        public static async Task<AuthenticationContext> AuthorizeOperation(OperationId operation,
            CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            // Obtains an AuthenticationContext for the given operation from DentalServiceFactory
            // without creating a service; the instance methods take a context of this type.
            return await DentalServiceFactory.AuthorizeOperation(operation, requestReason, cancelToken);
        }

        public async Task RemoveTeeth(PatientId patientId, IReadOnlySet<int> toothNumbers, OperationStep operationStep,
            AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            // The set of tooth numbers is passed as is, under the same operation id as
            // ChangeToothNumber.
            await DentalService.Invoke(factory => factory.CreateSmileVidService(),
                service => service.RemoveTeeth(patientId, toothNumbers, operationStep),
                OperationIds.SmileVidPushBiteChanges.Value, requestReason, authContext, cancelToken);
        }
    }
}
