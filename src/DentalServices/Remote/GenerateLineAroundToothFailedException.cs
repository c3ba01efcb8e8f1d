/*
 * Pairs a failure message with the tooth and a snapshot of the tooth part's type and display name,
 * so handlers can report which part failed.
 */
using System;
using DentalData;

namespace DentalServices.Remote
{
	public class GenerateLineAroundToothFailedException : InvalidOperationException
	{
		public GenerateLineAroundToothFailedException(string message, ToothPart toothPart, Tooth tooth, Exception innerException = null) : base(message, innerException)
		{
			// A null part gives Unknown here and a null display name below.
			ToothPartType = toothPart?.PartType ?? ToothPartType.Unknown;
			Tooth = tooth;
			ToothPartDisplayName = toothPart?.NameOverrideForDisplayOrName;
		}

		public ToothPartType ToothPartType { get; private set; }
		public string ToothPartDisplayName { get; private set; }
		public Tooth Tooth { get; private set; }
	}
}
