/*
 * Fetches jawbone segmentation parameters for CT data from a remote model repository as a list of
 * byte blocks, one per returned part, and reports whether that operation is available. Errors
 * other than cancellation are logged and answered with an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DentalBaseDotNet;
using Grpc.Core;

namespace DentalServices.Remote
{
    public class RemoteBoneSenseFilterService
    {

        /// <summary>
        /// With no monitoring service, the operation is reported as unavailable.
        /// </summary>
        public static bool GetRequiredCloudServiceIsOnline()
        {
            IMonitoringService monitoringService = DentalServiceFactory.MonitoringServiceInstance;
            if (monitoringService == null)
            {
                return false;
            }

            return monitoringService.IsOperationAvailable(OperationIds.ModelRepoPullParametersCtJawboneSegmentation);

        }


        public static async Task<List<ReadOnlyMemory<byte>>> LoadRemoteModel(string requestReason, CancellationToken cancellation)
        {
            try
            {
                var blobParts = await DentalService.Invoke(
                            factory => factory.CreateModelRepoService(),
                            service => service.PullParametersBlobForCtJawboneSegmentation(modelVersion: null),
                            OperationIds.ModelRepoPullParametersCtJawboneSegmentation.Value,
                            new ServiceRequestReason(requestReason),
                            cancellation);
                // Each part's Bytes is projected into a new list, keeping the order in which the
                // server returned the parts.
                return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(blobParts, e => e.Bytes));
            }
            catch (DentalServiceException dsEx)
            {
                string ExceptionMessage = DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(dsEx);
                DentalConfig.ErrorReporting.AddSessionEvent("FetchCloudBasedModelParametersForBSF: something went wrong during receiving model parameters from the cloud based dental service. Details: " + ExceptionMessage);
            }
            catch (RpcException rpcEx)
            {
                // An RpcException gets its own log message, but like the other logged failures it
                // ends in an empty list instead of propagating.
                string ExceptionMessage = DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(rpcEx);
                DentalConfig.ErrorReporting.AddSessionEvent("RPC exception. Details: " + ExceptionMessage);
            }
            catch (OperationCanceledException)
            {
                // OperationCanceledException becomes a UserBreakException with a message; the next
                // handler lets an existing UserBreakException through before the general catch can
                // log it.
                throw new UserBreakException("Operation was cancelled.");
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
            // An empty list signals that loading failed, so callers cannot tell it apart from a
            // repository that returned no parts.
            return new List<ReadOnlyMemory<byte>>();
        }
    }
}
