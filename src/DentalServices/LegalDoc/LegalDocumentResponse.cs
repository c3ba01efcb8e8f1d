/*
 * Carries the outcome of a legal document request: returned documents, a status and the types that
 * came back missing. On failure it can also hold the request, its URL and the exception.
 */
using System.Collections.Generic;
using System;

namespace DentalServices.LegalDoc
{
	public class LegalDocumentResponse
	{
		public LegalDocumentResponse()
		{
			// Both lists start empty, so callers can add or iterate without null checks; Status
			// keeps the enum's default value.
			this.LegalDocs = new();
			this.MissingLegalDocuments = new();
		}

		public LegalDocumentResponse(DocumentsResponseStatus status)
		{
			this.LegalDocs = new();
			this.MissingLegalDocuments = new();
			this.Status = status;
		}

		public LegalDocumentResponse(DocumentsResponseStatus status, List<LegalDocType> missingLegalDocuments, LegalDocumentRequestParams fromRequest, string? urlOfRequest = null, Exception? exceptionInCaseOfError = null)
		{
			// Documents start empty here; the missing list is stored as the passed reference.
			this.LegalDocs = new();
			this.MissingLegalDocuments = missingLegalDocuments;
			this.Status = status;
			this.FromRequest = fromRequest;
			this.Exception = exceptionInCaseOfError;
			this.URLOfRequest = urlOfRequest;
		}

		public List<LegalDocument> LegalDocs { get; set; }
		public DocumentsResponseStatus Status { get; set; }
		public List<LegalDocType> MissingLegalDocuments { get; set; }
		public LegalDocumentRequestParams? FromRequest { get; set; }
		public string? URLOfRequest { get; set; }
		public Exception? Exception {get; set; }
	}
}
