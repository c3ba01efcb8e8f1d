/*
 * Holds one legal document's type, text, hash, version and acceptance flag; the type serializes to
 * JSON as its name.
 */
using System.Text.Json.Serialization;

namespace DentalServices.LegalDoc
{
	public class LegalDocument
	{
		[JsonConverter(typeof(JsonStringEnumConverter))]
		public LegalDocType Type { get; set; }
		public string? Content { get; set; }
		public string? Hash { get; set; }
		public string? Version { get; set; }
		public bool IsAccepted { get; set; }
	}
}
