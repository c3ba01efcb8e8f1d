/*
 * Represents one tracked service invocation for display: its id, operation name, optional tag,
 * status and a cancel command. Description is composed on every read from translations keyed by
 * operation and status, unless an explicit text was set. Icon is found by operation name, then by
 * its first dotted segment, then a fallback. The constructor wires cancellation. A token that is
 * already canceled turns an InProgress status into Canceled. Otherwise a callback reports Canceled
 * to the shared monitor singleton when the token fires.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DentalConfig;
using DentalGUIHelper;
using DentalServices.Data;
using JetBrains.Annotations;

namespace DentalServices;

public class ServiceMethodStatusViewModel
{
    /// <summary>
    /// Explicit text from the setter; while null, the getter builds the description again on each
    /// read, so it follows Status changes.
    /// </summary>
    private string _description;
    private const string CLOUDSERVICE_ICON_PREFIX = "CloudServices.";
    private const string CLOUDSERVICE_ICON_SUFFIX = "_32x32";

    public InvocationId InvocationId { get; init; }

    public string OperationName { get; init; }
    public InvocationTag InvocationTag { get; init; }

    /// <summary>
    /// The getter is private, so outside code can only trigger cancellation through Cancel or the
    /// command.
    /// </summary>
    public CancellationTokenSource CancelSource { private get; init; }

    public ServiceMethodStatusMonitorViewModel.Status Status { get; set; }

    public ICommand CancelCommand { get; init; }

    /// <summary>
    /// Swallows ObjectDisposedException, so canceling after the source was disposed does nothing.
    /// </summary>
    public void Cancel()
    {
        try
        {
            CancelSource?.Cancel();
        }
        catch (ObjectDisposedException)
        {
        }
    }

    public string Description
    {
        get
        {
            if (_description != null)
            {
                return _description;
            }

            string description = OperationName;
            // Lookup order: the status-specific key first, e.g.
            // "DentalServiceOperation.Upload.InProgress", then the key without status, then the
            // backend display string.
            if (!ConfigBase.Translation.TryTranslate(
                    $"DentalServiceOperation.{OperationName}.{Status}",
                    ref description) &&
                !ConfigBase.Translation.TryTranslate(
                    $"DentalServiceOperation.{OperationName}",
                    ref description))
            {
                description = BackendFeatureOperation.GetDisplayString(OperationName);
            }

            if (InvocationTag != null)
            {
                // A translated text with a {0} placeholder gets the tag's display value inserted;
                // any other text gets a suffix appended instead.
                if (description.Contains("{0}"))
                {
                    description = string.Format(description, InvocationTag.GetValueForDisplay(InvocationTag));
                }
                else
                {
                    description += InvocationTag.GetTranslatedSuffixForUnexpectedInvocationTag(InvocationTag);
                }
            }

            return description;
        }
        set => _description = value;
    }

    public BitmapSource Icon
    {
        get
        {
            if (string.IsNullOrEmpty(OperationName))
            {
                return _fallbackIcon;
            }

            // For "Scan.Upload" this tries "CloudServices.Scan.Upload_32x32", then
            // "CloudServices.Scan_32x32", then the fallback; a null result counts as missing.
            var operationIcon = ConfigBase.Icon[CLOUDSERVICE_ICON_PREFIX + OperationName + CLOUDSERVICE_ICON_SUFFIX];
            if (operationIcon != null)
            {
	            return operationIcon;
            }
            if (OperationName.Contains('.'))
            {
	            string prefix = OperationName.Substring(0, OperationName.IndexOf('.'));
	            return ConfigBase.Icon[CLOUDSERVICE_ICON_PREFIX + prefix + CLOUDSERVICE_ICON_SUFFIX] ?? _fallbackIcon;
            }

            return _fallbackIcon;
        }
    }

    /// <summary>
    /// Loaded once per instance, when the instance is created.
    /// </summary>
    BitmapSource _fallbackIcon = ConfigBase.Icon["CloudServices.Fallback_32x32"];
    

    /// <summary>
    /// Entries created from a method-called event always start as InProgress.
    /// </summary>
    public ServiceMethodStatusViewModel(DentalServiceFactory.ServiceMethodCalledEventArgs args) : this(
	    args.InvocationId,
	    args.OperationName,
        args.InvocationTag,
        args.CancelSource,
	    ServiceMethodStatusMonitorViewModel.Status.InProgress)
    {
    }

    public ServiceMethodStatusViewModel(InvocationId invocationId,
        string operationName,
        InvocationTag invocationTag,
        CancellationTokenSource cancelSource,
	    ServiceMethodStatusMonitorViewModel.Status status)
    {
        InvocationId = invocationId;
        OperationName = operationName;
        InvocationTag = invocationTag;
        CancelSource = cancelSource;
        // Cancellation goes through the monitor by InvocationId, and the command is enabled only
        // while the status is InProgress.
        CancelCommand = new RelayCommand(o => ServiceMethodStatusMonitorViewModel.Instance.CancelMethod(InvocationId),
            o => Status == ServiceMethodStatusMonitorViewModel.Status.InProgress);

        if (cancelSource != null)
        {
	        // Reading Token on a disposed source throws ObjectDisposedException; in that case the
	        // given status is kept and no callback is registered.
	        try
	        {
		        if (cancelSource.IsCancellationRequested && status == ServiceMethodStatusMonitorViewModel.Status.InProgress)
		        {
			        status = ServiceMethodStatusMonitorViewModel.Status.Canceled;
		        }
		        else
		        {
			        cancelSource.Token.Register(() =>
				        ServiceMethodStatusMonitorViewModel.Instance.UpdateStatus(
					        InvocationId, ServiceMethodStatusMonitorViewModel.Status.Canceled));
		        }
	        }
	        catch (ObjectDisposedException)
	        {
	        }
        }

        // Assigned last so a status changed to Canceled above is the one stored.
        Status = status;
    }
}
