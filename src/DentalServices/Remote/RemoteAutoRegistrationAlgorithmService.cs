/*
 * Fetches parameter data for CT-to-mesh alignment from a remote model repository and reports
 * whether that operation is currently available. Failures other than cancellation are logged as
 * session events and turned into an empty result instead of being thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DentalBaseDotNet;

namespace DentalServices.Remote
{
    public class RemoteAutoRegistrationAlgorithmService
    {

        /// <summary>
        /// Returns false when the factory has no monitoring service, so callers can test
        /// availability before calling LoadRemoteModel.
        /// </summary>
        public static bool GetRequiredCloudServiceIsOnline()
        {
            IMonitoringService monitoringService = DentalServiceFactory.MonitoringServiceInstance;
            if (monitoringService == null)
            {
                return false;
            }

            return monitoringService.IsOperationAvailable(OperationIds.ModelRepoPullParametersCtToMeshAlignment);

        }


        public static async Task<ReadOnlyMemory<byte>> LoadRemoteModel(string requestReason, CancellationToken cancellation)
        {

            try
            {
                var result_bytes = await DentalService.Invoke(
                factory => factory.CreateModelRepoService(),
                service => service.PullParametersBlobForCtToMeshAlignment(modelVersion: null),
                OperationIds.ModelRepoPullParametersCtToMeshAlignment.Value,
                new ServiceRequestReason(requestReason),
                cancellation);

                return result_bytes;

            }
            catch (DentalServiceException dsEx)
            {
                string ExceptionMessage = DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(dsEx);
                DentalConfig.ErrorReporting.AddSessionEvent("FetchCloudBasedModelParametersForARA: something went wrong during receiving model parameters from the cloud based dental service. Details: " + ExceptionMessage);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown as UserBreakException, and an existing
                // UserBreakException passes through unchanged; both handlers come before the
                // general catch, which would otherwise swallow them.
                throw new UserBreakException();
            }
            catch (UserBreakException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string ExceptionMessage = DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex);
                DentalConfig.ErrorReporting.AddSessionEvent("FetchCloudBasedModelParametersForARA, error: " + ExceptionMessage + ")");
            }
            // Reached only after a logged failure; default is an empty ReadOnlyMemory, so callers
            // can detect failure only through IsEmpty.
            return default;
        }
    }
}
