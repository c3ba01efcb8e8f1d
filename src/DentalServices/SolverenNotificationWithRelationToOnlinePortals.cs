/*
 * Turns exceptions from online dental service calls into user notifications, with an optional
 * hidden error report, a portal link and a QR code string.
 * ShowForDentalServiceRelatedTaskException sorts the exception chain into a translation key for a
 * message prefix, a reason suffix and an icon, then hands off to Show. Show logs session events
 * and may send an error report, passing its metadata on to
 * QRCodeGenerateSolverenNotificationString. It then adds an account-profile action, translates and
 * decorates the message, and displays it. ExtractWebPortalMessageAndTransformMessage pulls an
 * embedded portal message out of the text so it can be shown apart from the rest.
 */
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Web;
using System.Windows;
using DentalConfig;
using DentalConfig.Utils;
using DentalServices.Application;
using DentalServices.LegalDoc;
using Solveren.Rpc.Exoortho.V1;
using Exocad.WebPortalClient;
using Grpc.Core;
using DentalConfig.Exceptions;
using DentalData.Config;

namespace DentalServices;

public static class SolverenNotificationWithRelationToOnlinePortals
{
    /// <summary>
    /// Translation key for the out-of-quota message; Show matches it both as a raw key and as its
    /// translated text inside the message to pick the quota icon.
    /// </summary>
    private const string CloudOperationUserOutOfQuotaKeyword = "DentalServices.CloudOperationUserOutOfQuota";
                
    /// <summary>Whether or not to show a general exocad notification about communicating with online services, or do something else such as logging, etc.</summary>
    public static bool? CanBeShownAsNotificationForDentalServiceRelatedTasks(Exception? exc)
    {
        // Tri-state result: null means there is no exception to judge, true means the chain holds
        // a cancellation or one of the service-related types below, and false means some other
        // error the caller should handle its own way.
        if (exc == null) return null;
        // Cancellation is checked first, so a cancelled operation counts as showable even when no
        // service exception is in the chain.
        if (DentalService.IsOperationCancelledExceptionOrSimilarCause(exc)) return true;
        if (exc.FindInnerExceptionOfType<DentalServiceException>() != null) return true;
        if (exc.FindInnerExceptionOfType<HttpRequestException>() != null) return true;
        if (exc.FindInnerExceptionOfType<RpcException>() != null) return true;
        if (exc.FindInnerExceptionOfType<LegalDocumentClientException>() != null) return true;
        if (exc.FindInnerExceptionOfType<OrthoErrorCodeException>() != null) return true;

        return false;
    }

    /// <summary>
    /// Tries to show a dental related service notification. Reports error if config allows it.
    /// Returns true if the exception was handled, otherwise false.
    /// </summary>
    public static bool ShowForDentalServiceRelatedTaskException(Exception? exc, string generalMessageForTheFeatureOrFunction, string generalTitleForTheFeatureOrFunction, string reason, string operationId = "", string operationUuid = "", ServiceRequestReason? serviceRequestReason = null)
    {
        // A null exception is reported as not handled, so the caller can fall back to its own
        // error path.
        if (exc == null) return false;

        // Looked up early but applied last, so an ortho error code overrides every classification
        // made below.
        var orthoErrorCodeException = exc.FindInnerExceptionOfType<OrthoErrorCodeException>();

        var dsex = exc.FindInnerExceptionOfType<DentalServiceException>();
        string exocadRpcExceptionMessage = null;
        string iconKeyword = "";
        bool includeInnerExceptions = false;
        MessageBoxImage notificationIcon = MessageBoxImage.Error;

        // A caller-supplied operation id wins; the service exception's own id fills it only when
        // it is blank, so logs and the QR code still carry an id.
        if (dsex != null && string.IsNullOrWhiteSpace(operationId))
        {
            operationId = dsex.OperationId.ToString();
        }

        // Cancellation skips all classification: it logs a session event, shows an information
        // notice made of the cancellation text plus the feature message, and reports the exception
        // as handled.
        if (DentalService.IsOperationCancelledExceptionOrSimilarCause(exc))
        {
            ErrorReporting.AddSessionEventForDentalCADRPC($"{nameof(SolverenNotificationWithRelationToOnlinePortals)}(Message=\"{generalMessageForTheFeatureOrFunction}\", Title=\"{generalTitleForTheFeatureOrFunction}\", Reason=\"{reason}\", OperationId=\"{operationId}\", OperationUuid=\"{operationUuid}\")", newProblem: false, codeFile: @"T:\J\ws\elivery_release3.3_2\DentalCADDevelopment\DentalCAD\DentalServices\SolverenNotificationWithRelationToOnlinePortals.cs", nameof(ShowForDentalServiceRelatedTaskException), null, serviceRequestReason?.ToSessionEventString());
            DentalGUIHelper.SolverenNotification.Show(ConfigBase.Translation["DentalServices.CloudOperationWasCancelled"] + ": " + generalMessageForTheFeatureOrFunction, generalTitleForTheFeatureOrFunction, MessageBoxImage.Information, true);
            return true;
        }

        // include legal document client exceptions
        if (exc.FindInnerExceptionOfType<LegalDocumentClientException>() != null)
        {
            // The type name becomes the message prefix key; any later match below overwrites both
            // values.
            exocadRpcExceptionMessage = nameof(LegalDocumentClientException);
            iconKeyword = "LegalDocumentClient";
        }

        // Arms are tested top to bottom, so the first matching type decides the keys. The message
        // key becomes Show's messagePrefix and the icon keyword is appended to the reason.
        switch (dsex)
        {
            case DentalServiceOperationForbiddenDueToNotLoggedInException:
                exocadRpcExceptionMessage = "DentalServices.CloudOperationUserForbiddenDueToFailedLogin";
                iconKeyword = "CloudOperationForbiddenDueToFailedLogin";
                break;
            case DentalServiceOperationForbiddenException:
                exocadRpcExceptionMessage = "DentalServices.CloudOperationUserForbidden";
                iconKeyword = "CloudOperationForbidden";
                break;
            case DentalServiceOperationQuotaExceededException:
                exocadRpcExceptionMessage = CloudOperationUserOutOfQuotaKeyword;
                iconKeyword = "CloudOperationQuotaExceeded";
                break;
            case DentalServiceOperationAnnouncementException:
                exocadRpcExceptionMessage = "DentalServices.CloudOperationAnnouncementException";
                iconKeyword = "CloudOperationAnnouncementException";
                break;
            case DentalServiceNotAvailableException:
                exocadRpcExceptionMessage = "DentalServices.CloudOperationNotAvailable";
                iconKeyword = "CloudOperationNotAvailable";
                break;
            // Ignore-and-continue exceptions are treated as handled with no notification. The
            // report type is excluded here so that it reaches its own arm below.
            case DentalServiceIgnoreAndContinueException and not DentalServiceReportSolverenNotificationWithRelationToOnlinePortals: // do not show notification for this exception
                return true;
            // Hidden feedback failures are also treated as handled without showing anything.
            case DentalServiceHiddenUserFeedbackFailedException:
                return true;
            // Switches to an information icon and replaces the reason. Both keys are left empty
            // here, so the method returns false unless the earlier legal document match or a later
            // check sets one.
            case DentalServiceReportSolverenNotificationWithRelationToOnlinePortals:
                exocadRpcExceptionMessage = "";
                reason = "CloudOperationNotification";
                notificationIcon = MessageBoxImage.Information;
                break;
            // Any other service exception gets the general message, the full runtime type name in
            // the reason and its inner exception messages appended to the text. For example,
            // reason "Upload" becomes "Upload.CloudOperationException_" followed by that type
            // name.
            case not null:
                exocadRpcExceptionMessage = "DentalServices.CloudOperationGeneralDentalServiceException";
                iconKeyword = "CloudOperationException_" + dsex.GetType();
                includeInnerExceptions = true;
                break;
        }

        // An HTTP failure anywhere in the chain overrides the switch result with the general
        // message and includes the inner exception text.
        var httpRequestException = exc.FindInnerExceptionOfType<HttpRequestException>();
        if (httpRequestException != null)
        {
            exocadRpcExceptionMessage = "DentalServices.CloudOperationGeneralDentalServiceException";
            iconKeyword = "CloudOperationException_" + httpRequestException.GetType();
            includeInnerExceptions = true;
        }

        // A gRPC failure anywhere in the chain overrides the earlier results in the same way,
        // including the HTTP case.
        var rpcException = exc.FindInnerExceptionOfType<RpcException>();
        if (rpcException != null)
        {
            exocadRpcExceptionMessage = "DentalServices.CloudOperationGeneralDentalServiceException";
            iconKeyword = "CloudOperationException_" + rpcException.GetType();
            includeInnerExceptions = true;
        }

        // Ortho error codes clear the prefix and use a fixed reason suffix; with an empty prefix,
        // Show displays only the translated feature message.
        if (orthoErrorCodeException != null)
        {
            exocadRpcExceptionMessage = "";
            iconKeyword = nameof(OrthoErrorCodeException) + "_";
        }

        // The notification is shown only when at least one key was set; an exception matching none
        // of the types above returns false so the caller can handle it.
        if (!string.IsNullOrWhiteSpace(iconKeyword) || !string.IsNullOrWhiteSpace(exocadRpcExceptionMessage))
        {
            if (!string.IsNullOrWhiteSpace(iconKeyword))
            {
                // Example: reason "CrownGeneration" with icon keyword "CloudOperationForbidden"
                // becomes "CrownGeneration.CloudOperationForbidden"; an empty reason becomes the
                // keyword alone.
                if (string.IsNullOrWhiteSpace(reason)) reason = iconKeyword;
                else reason = reason + "." + iconKeyword;
            }
            Show(generalMessageForTheFeatureOrFunction, generalTitleForTheFeatureOrFunction, notificationIcon, true, reason, exc, operationId, operationUuid, serviceRequestReason, exocadRpcExceptionMessage, includeInnerExceptions);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Effectively an override for SolverenNotification.Show.
    /// Message and title should be from config/translation.
    /// </summary>
    public static void Show(string message, string title, MessageBoxImage icon, bool forceShow, string reason, Exception? exceptionIfThrown, string operationId = "", string operationUuid = "", ServiceRequestReason? serviceRequestReason = null, string? messagePrefix = null, bool includeInnerExceptions = false, string additionalHiddenTechnicalDetails = "")
    {
        // Collects optional buttons for the notification; at most the account-profile action is
        // added below.
        List<SolverenNotificationAction> actions = new();

        // Makes extra details start with a comma so they can be appended straight after the last
        // quoted field of the report text; for example, "gpu=1" becomes ", gpu=1".
        if (string.IsNullOrWhiteSpace(additionalHiddenTechnicalDetails)) additionalHiddenTechnicalDetails = "";
        else if (!additionalHiddenTechnicalDetails.StartsWith(",")) additionalHiddenTechnicalDetails = ", " + additionalHiddenTechnicalDetails;

        // Stays null unless an error report is sent; the QR code then falls back to session
        // metadata for the report id and time.
        ErrorReportTraceabilityMetaData? errorReportTraceabilityMetaData = null;
        
        // Logged before the operation id is filled from the exception, so this event can carry a
        // blank id; the second event below records the resolved id and the message prefix.
        ErrorReporting.AddSessionEventForDentalCADRPC($"{nameof(SolverenNotificationWithRelationToOnlinePortals)}(Message=\"{message}\", Title=\"{title}\", Reason=\"{reason}\", OperationId=\"{operationId}\", OperationUuid=\"{operationUuid}, Exception=\"{exceptionIfThrown.GetExceptionMessageIncludingInnerExceptions()}\")", newProblem: false, codeFile: @"T:\J\ws\elivery_release3.3_2\DentalCADDevelopment\DentalCAD\DentalServices\SolverenNotificationWithRelationToOnlinePortals.cs", nameof(Show), null, serviceRequestReason?.ToSessionEventString());

        // Same fallback as in the classifier: an empty operation id is taken from the service
        // exception found in the chain.
        var dsex = exceptionIfThrown.FindInnerExceptionOfType<DentalServiceException>();
        if (dsex != null)
        {
            if (string.IsNullOrWhiteSpace(operationId))
            {
                operationId = dsex.OperationId.ToString();
            }
        }

        ErrorReporting.AddSessionEventForDentalCADRPC($"{nameof(SolverenNotificationWithRelationToOnlinePortals)}(Message=\"{message}\", Title=\"{title}\", MessagePrefix=\"{messagePrefix}\", Reason=\"{reason}\", OperationId=\"{operationId}\", OperationUuid=\"{operationUuid}, Exception=\"{exceptionIfThrown.GetExceptionMessageIncludingInnerExceptions()}\")", newProblem: false, codeFile: @"T:\J\ws\elivery_release3.3_2\DentalCADDevelopment\DentalCAD\DentalServices\SolverenNotificationWithRelationToOnlinePortals.cs", nameof(Show), null, serviceRequestReason?.ToSessionEventString());

        // Any ignore-and-continue exception in the chain suppresses the error report, but not the
        // notification.
        var isSilentUploadFailedBackupIgnored = exceptionIfThrown.FindInnerExceptionOfType<DentalServiceIgnoreAndContinueException>() != null;
        var isCloudOperationUserQuotaExceeded = exceptionIfThrown.FindInnerExceptionOfType<DentalServiceOperationQuotaExceededException>() != null;

        // Quota errors are reported only when the dedicated setting allows it, and every report
        // also needs the general send setting.
        if (!isSilentUploadFailedBackupIgnored 
            && (!isCloudOperationUserQuotaExceeded || ApplicationSettings.CloudBackendSolverenNotificationWithRelationToOnlinePortalsSendErrorReportForOutOfQuota))
        {
            // send error report 
            if (ApplicationSettings.CloudBackendSolverenNotificationWithRelationToOnlinePortalsSendErrorReport)
            {
                var now = DateTime.Now;

                // Keeps this report's timestamp and a GUID-prefixed id that carries the operation
                // id, uuid and request reason. The QR code then points at this exact report even
                // if another report changes the shared metadata meanwhile.
                errorReportTraceabilityMetaData = new ErrorReportTraceabilityMetaData(
                    now,
                    $"{Guid.NewGuid()}_OperationID={operationId}_operationUuid={operationUuid}_ServiceRequestReason={serviceRequestReason?.ToSessionEventString()}");

                // The report wraps the original exception, when there is one, in a
                // notification-report exception, with the hidden technical details appended after
                // the quoted fields.
                ErrorReporting.HandleExceptionHiddenButReportAsOnlineServiceError(
                    exceptionIfThrown != null
                        ? new DentalServiceReportSolverenNotificationWithRelationToOnlinePortals(message, exceptionIfThrown)
                        : new DentalServiceReportSolverenNotificationWithRelationToOnlinePortals(message),
                    $"{nameof(SolverenNotificationWithRelationToOnlinePortals)}(Title=\"{title}\", Message=\"{message}\", MessagePrefix=\"{messagePrefix}\", Icon=\"{icon.ToString()}\", Reason=\"{reason}\", OperationId=\"{operationId}\", OperationUuid=\"{operationUuid}\", ServiceRequestReason=\"{serviceRequestReason?.ToSessionEventString()}\"{additionalHiddenTechnicalDetails})");
            }
        }

        string iconKeyword;
        // The quota icon is chosen when the chain holds a quota exception, the operation id is the
        // literal quota id, or the message contains the quota key or its translation. Otherwise
        // the icon follows the message box image.
        if (isCloudOperationUserQuotaExceeded
            || operationId == "CloudOperationQuotaExceeded"
            || message.Contains(CloudOperationUserOutOfQuotaKeyword)
            || message.Contains(ConfigBase.Translation[CloudOperationUserOutOfQuotaKeyword]))
            iconKeyword = CloudOperationUserOutOfQuotaKeyword;
        else
            iconKeyword = DentalGUIHelper.SolverenNotification.MessageBoxImageToIconKeyword(icon);

        // Built from the untranslated message and reason, before the translation and decoration
        // below, and only when both QR settings are on.
        string? qrCodeString = null;
        if (ApplicationSettings.CloudBackendSolverenNotificationShowQRCode && ApplicationSettings.SolverenNotificationQRCodeEnabled)
        {
            qrCodeString = QRCodeGenerateSolverenNotificationString(message, title, iconKeyword, reason, exceptionIfThrown, operationId, operationUuid,
                errorReportTraceabilityMetaData, serviceRequestReason, additionalHiddenTechnicalDetails);
        }

        // Adds a button that opens the account profile in the browser, passing the reason, the ids
        // and the check data read at this point.
        if (ApplicationSettings.CloudBackendLinkToSolverenNotificationWithRelationToOnlinePortals)
        {
            if (WebPortalService.Current?.CanOpenAccountProfileInDefaultBrowser() ?? false)
            {
                var dentalCadRpcConfig = ErrorReporting.GetMetaData("CheckData");
                var openExcocadProfileAction = new DentalGUIHelper.RelayCommand(_ =>
                {
                    WebPortalService.Current.OpenAccountProfileInDefaultBrowser(reason, operationId, operationUuid, dentalCadRpcConfig, serviceRequestReason?.ToSessionEventString());
                });
                var mainAction = new SolverenNotificationAction(ConfigBase.Translation["SolverenNotificationWithRelationToOnlinePortals.OpenMyExocad"], openExcocadProfileAction, false);
                actions.Add(mainAction);
            }
        }

        // exocadRPC exception messages being translated for available languages
        var isWebPortalMessageInside = ExtractWebPortalMessageAndTransformMessage(message, out var webPortalMessage, out var messageWithoutWebPortalMessage);
        // The whole message is used as a translation key; when a prefix is present, this result is
        // discarded and rebuilt from the prefix, the extracted portal message and the remaining
        // text.
        message = ConfigBase.Translation[message];

        if (!string.IsNullOrWhiteSpace(messagePrefix))
        {
            // Layout: the translated prefix, a colon and a line break, then the portal message on
            // its own line when one was extracted, then the translated remainder.
            message = ConfigBase.Translation[messagePrefix] + ":  " + Environment.NewLine + (isWebPortalMessageInside ? webPortalMessage + Environment.NewLine : string.Empty) + ConfigBase.Translation[messageWithoutWebPortalMessage];
        }
        
        // Inner exception messages are appended in parentheses only when the classifier asked for
        // them.
        if (exceptionIfThrown != null &  includeInnerExceptions)
        {
            message = message + Environment.NewLine + "(" + exceptionIfThrown.GetExceptionMessageIncludingInnerExceptions() + ")";
        }

        // show environment if it is non-production
        var lastEnvironmentUrl = ErrorReporting.GetMetaData("DentalCADRPC_LastEnvironment");
        // The last environment recorded in metadata takes precedence over the configured one.
        if (string.IsNullOrWhiteSpace(lastEnvironmentUrl))
        {
            lastEnvironmentUrl = ApplicationSettings.CloudBackendAddressEnvironment;
        }
        if (!string.IsNullOrWhiteSpace(lastEnvironmentUrl))
        {
            // Non-production environments are named at the end of the text; the Contains check
            // keeps the marker from being added twice.
            if (lastEnvironmentUrl != "Production" && !message.Contains("CloudBackend_Environment"))
            {
                message = message + Environment.NewLine + $"CloudBackend_Environment:{lastEnvironmentUrl}{Environment.NewLine}";
            }
        }

        // Shown with the resolved icon keyword rather than the original image, so quota errors get
        // their own icon.
        DentalGUIHelper.SolverenNotification.Show(message, title, iconKeyword, forceShow, actions, qrCodeString);
    }

    /// <summary>
    /// Builds an ampersand-separated key=value string that starts with a fixed token. It identifies
    /// the report, session, build, backend state, user login and the notification itself, and each
    /// key is added only when its value is present.
    /// </summary>
    public static string QRCodeGenerateSolverenNotificationString(string message, string title, string iconKeyword, string reason, Exception? exceptionIfThrown, string operationId, string operationUuid, ErrorReportTraceabilityMetaData? errorReportTraceabilityMetaData, ServiceRequestReason? serviceRequestReason, string additionalHiddenTechnicalDetails = null)
    {
        // "Start": the point in the code where the session was (re-)started, every new start means a new session and a different ID
        var stopTime = ErrorReporting.StartTime;
        // The session start time and id let a scanned code be matched to the session log.
        var sessionId = ErrorReporting.StartGuid;

        // "Error report": variables represent the error report of the error that went to backend online services
        // !!! Using the variables from the error report traceability result data type when available to accommodate for async overlaps !!!
        var errorReportGuid = errorReportTraceabilityMetaData?.ErrorReportGuid;
        // Falls back to the latest report id in shared metadata when no report was sent for this
        // notification.
        if (string.IsNullOrEmpty(errorReportGuid)) errorReportGuid = ErrorReporting.GetMetaData("ErrorReportGuid");
        // !!! Using the variables from the error report traceability result data type when available to accommodate for async overlaps !!!
        var errorReportTime = errorReportTraceabilityMetaData?.ErrorReportNow > DateTime.MinValue ? errorReportTraceabilityMetaData!.ErrorReportNow!.Value : DateTime.Now;

        // Same comma normalisation as in Show; the comma is stripped again before the TecDet key
        // is written.
        if (string.IsNullOrWhiteSpace(additionalHiddenTechnicalDetails)) additionalHiddenTechnicalDetails = "";
        else if (!additionalHiddenTechnicalDetails.StartsWith(",")) additionalHiddenTechnicalDetails = ", " + additionalHiddenTechnicalDetails;

        // The calling assembly is used when there is no entry assembly, for example when the code
        // is hosted by unmanaged code.
        var entryAssembly = Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly() : Assembly.GetCallingAssembly();

        var solverenRpcTypeAndVersion = entryAssembly.GetName().Name + " " + entryAssembly.GetName().Version;

        // Both times are written in UTC with the invariant culture as hyphen-separated year,
        // month, day, hour, minute and second, so 2:05:09 PM UTC ends in "-14-05-09".
        var qrCodeString = $"exocadNotificationRPC&ER={errorReportGuid}&ERT={errorReportTime.ToUniversalTime().ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture)}&S={sessionId}&ST={stopTime.ToUniversalTime().ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture)}";
        qrCodeString += "&EX=" + HttpUtility.UrlEncode(solverenRpcTypeAndVersion);

       var branchName = AppHelper._BuildInfo_GetBranchName();
        // The branch is added only on non-release builds, and only when the assembly name and
        // version do not already contain it.
        if (!string.IsNullOrWhiteSpace(branchName) && !solverenRpcTypeAndVersion.Contains(branchName) && !AppHelper._BuildInfo_CheckForReleaseBranch(false)) qrCodeString += "&BR=" + HttpUtility.UrlEncode(branchName);

        if (WebPortalService.Current != null && WebPortalService.Current.WebPortalBaseUri != null)
        {
            var reset = WebPortalService.Current.WebPortalBaseUri;
            qrCodeString += "&WPURL=" + HttpUtility.UrlEncode(reset.AbsoluteUri);
        }

        // Backend status is Disabled when the backend is off, forbidden or has no address.
        // Otherwise an online or offline flag and the environment are added, and the environment
        // falls back to the raw backend address.
        if (ApplicationSettings.CloudBackendEnabled == false
             || ApplicationSettings.CloudBackendForbidden || string.IsNullOrWhiteSpace(ApplicationSettings.CloudBackendAddress))
        {
            qrCodeString += "&RPCStat=Disabled";
        }
        else
        {
            if (DentalServiceFactory.IsBackendOnline)
            {
                qrCodeString += "&RPCStat=Online";
            }
            else
            {
                qrCodeString += "&RPC=Offline";
            }

            var lastEnvironmentUrl = ErrorReporting.GetMetaData("DentalCADRPC_LastEnvironment");
            if (string.IsNullOrWhiteSpace(lastEnvironmentUrl))
            {
                lastEnvironmentUrl = ApplicationSettings.CloudBackendAddressEnvironment;
            }

            if (!string.IsNullOrWhiteSpace(lastEnvironmentUrl))
                qrCodeString += "&RPCEnv=" + HttpUtility.UrlEncode(lastEnvironmentUrl);
            else
                qrCodeString += "&RPCEnv=" + HttpUtility.UrlEncode(ApplicationSettings.CloudBackendAddress);
        }

        if (serviceRequestReason != null)
        {
            qrCodeString += "&OSR=" + HttpUtility.UrlEncode(serviceRequestReason.ToSessionEventString());
        }
        if (!string.IsNullOrWhiteSpace(reason)) qrCodeString += "&OR=" + HttpUtility.UrlEncode(reason);
        if (!string.IsNullOrWhiteSpace(operationId)) qrCodeString += "&OID=" + HttpUtility.UrlEncode(operationId);
        if (!string.IsNullOrWhiteSpace(operationUuid)) qrCodeString += "&OUID=" + HttpUtility.UrlEncode(operationUuid);
        // Removes the leading comma and spaces again, so ", gpu=1" becomes "gpu=1".
        if (additionalHiddenTechnicalDetails != null)
            additionalHiddenTechnicalDetails = additionalHiddenTechnicalDetails.TrimStart([',', ' ']).Trim();
        if (!string.IsNullOrWhiteSpace(additionalHiddenTechnicalDetails))
        {
            qrCodeString += "&TecDet=" + HttpUtility.UrlEncode(additionalHiddenTechnicalDetails);
        }

        // When there is no current user hash, the last known hash is used and the login status is
        // forced to false.
        var loginStatus = ErrorReporting.GetMetaData("WebPortalClient.LoginStatus");
        var userHash = ErrorReporting.GetMetaData("WebPortalClient.LoginUserHash");
        if (string.IsNullOrWhiteSpace(userHash))
        {
            userHash = ErrorReporting.GetMetaData("WebPortalClient.LoginUserHashLast");
            if (!string.IsNullOrWhiteSpace(userHash))
            {
                loginStatus = "false";
            }
        }

        // The status is reduced to 1 for a case-insensitive "true" and to 0 otherwise; both hash
        // and status are left out when no hash exists.
        if (!string.IsNullOrWhiteSpace(userHash))
        {
            if (loginStatus?.ToLowerInvariant() == "true")
            {
                loginStatus = "1";
            }
            else
            {
                loginStatus = "0";
            }

            qrCodeString += "&LH=" + userHash;
            qrCodeString += "&LS=" + loginStatus;
        }

        if (!string.IsNullOrWhiteSpace(ConfigBase.ApplicationSettings.VendorProductName))
        {
            qrCodeString += "&PN=" + HttpUtility.UrlEncode(ConfigBase.ApplicationSettings.VendorProductName);
        }

        // Cancellations are written as a short marker instead of the full exception text.
        if (exceptionIfThrown != null)
        {
            if (DentalService.IsOperationCancelledExceptionOrSimilarCause(exceptionIfThrown))
            {
                qrCodeString += "&EXC=Cancel";
            }
            else
            {
                qrCodeString += "&EXC=" + HttpUtility.UrlEncode(exceptionIfThrown.GetExceptionMessageIncludingInnerExceptions());
            }
        }
        // The notification title, icon keyword and message come last; the message here is the raw,
        // untranslated text that was passed in.
        if (!string.IsNullOrWhiteSpace(title))
        {
            qrCodeString += "&NT=" + HttpUtility.UrlEncode(title);
        }
        if (!string.IsNullOrWhiteSpace(iconKeyword))
        {
            qrCodeString += "&NI=" + HttpUtility.UrlEncode(iconKeyword);
        }
        if (!string.IsNullOrWhiteSpace(message))
        {
            qrCodeString += "&NM=" + HttpUtility.UrlEncode(message);
        }

        return qrCodeString;
    }

    /// <summary>
    /// Arriving exocad rpc messages contain information about content and structure, removing the information from the displayed exocad rpc message.
    /// </summary>
    /// <param name="messageBlob">The message, that needs to be searched.</param>
    /// <param name="webPortalMessage">The message, that got extracted.</param>
    /// <param name="messageWithoutWebPortalMessage">The messageBlob without the extracted message.</param>
    /// <returns>TRUE: When the desired substring got found, FALSE: When the desired substing was not found.</returns>
    internal static bool ExtractWebPortalMessageAndTransformMessage(string messageBlob, out string webPortalMessage, out string messageWithoutWebPortalMessage)
    {
        // Expects text such as ErrorMessage={...,"message":"..."...}; the named group captures the
        // message value up to the next quote.
        webPortalMessage = null;

        // Because the .* parts are greedy, the last message field is captured when there are
        // several.
        var regLogicWebPortalMessage = new Regex("ErrorMessage={.*\"message\":\"(?<actualMessage>[^\"]+)\".*}");
        var matchSearch = regLogicWebPortalMessage.Match(messageBlob);

        // if the expected regex match does not exactly match 
        if (!matchSearch.Success || matchSearch.Groups.Count < 2)
        {
            // Without a match, the text is passed through unchanged and no portal message is
            // returned.
            messageWithoutWebPortalMessage = messageBlob;
            return false;
        }

        // the second match (the 0th match is the full regex(ErrorMessage={.*\"message\":\"(?<actualMessage>[^\"]+)\".*})
        // the first match is the (?<actualMessage>[^\"]+) the desired message
        var desiredMessageGroup = matchSearch.Groups["actualMessage"];
        // Cuts out the comma, key and quotes around the value. For
        // ErrorMessage={"code":1,"message":"Quota"}, the remainder is ErrorMessage={"code":1} and
        // the extracted message is Quota.
        var beforePart = messageBlob.AsSpan().Slice(0, desiredMessageGroup.Index - ",\"message\":\"".Length);
        var afterPart = messageBlob.AsSpan().Slice(desiredMessageGroup.Index + desiredMessageGroup.Length + "\"".Length);
        messageWithoutWebPortalMessage = string.Concat(beforePart, afterPart);

        // The extracted text is itself used as a translation key.
        webPortalMessage = ConfigBase.Translation[desiredMessageGroup.Value];
        return true;
    }
}
