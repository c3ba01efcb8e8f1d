using System;
using JetBrains.Annotations;

namespace DentalServices;


public class ServiceRequestReason
{
	[CanBeNull] public string Reason { get; init; }

	/// <summary>
	/// New instances get a fresh id; the copy constructors keep id and timestamp so derived reasons
	/// stay linked.
	/// </summary>
	[NotNull] public string GuidString { get; set; } = Guid.NewGuid().ToString();

	public DateTime TimeStampUtc = DateTime.UtcNow;

	public ServiceRequestReason()
	{
	}

	/// <summary>
	///     Initializes a new instance of the <see cref="ServiceRequestReason" /> class.
	/// </summary>
	/// <param name="reason">The reason.</param>
	public ServiceRequestReason(string reason)
	{
		Reason = reason;
	}

	/// <summary>
	///     Copy constructor.
	/// </summary>
	/// <param name="serviceRequestOriginal">The service request original.</param>
	public ServiceRequestReason(ServiceRequestReason serviceRequestOriginal)
	{
		Reason = serviceRequestOriginal.Reason;
		GuidString = serviceRequestOriginal.GuidString;
		TimeStampUtc = serviceRequestOriginal.TimeStampUtc;
	}

	/// <summary>
	///     Initializes a new instance of the <see cref="ServiceRequestReason" /> class.
	/// </summary>
	/// <param name="serviceRequestOriginal">The service request original.</param>
	/// <param name="appendReasonDetails">The reason details to append to the original service request.</param>
	public ServiceRequestReason(ServiceRequestReason serviceRequestOriginal, string appendReasonDetails) : this(
		serviceRequestOriginal)
	{
		// Blank details leave the reason unchanged, and a suffix already present is not added
		// twice.
		if (string.IsNullOrWhiteSpace(appendReasonDetails))
		{
			return;
		}

		if (string.IsNullOrWhiteSpace(Reason))
		{
			Reason = appendReasonDetails;
		}
		else if (!Reason.EndsWith(appendReasonDetails))
		{
			// Parts are joined by exactly one "-": "Sync" + "retry" and "Sync-" + "retry" both
			// give "Sync-retry".
			if (!Reason.EndsWith("-") && !appendReasonDetails.StartsWith("-"))
			{
				Reason += "-";
			}

			Reason += appendReasonDetails;
		}
	}

	public override string ToString()
	{
		return $"RequestReason(Reason=\"{Reason}\", Guid=\"{GuidString}\")";
	}

	public string ToSessionEventString()
	{
		return $"{Reason}-{GuidString}";
	}
}
