/*
 * Defines the legal document client's base exception and a subclass whose instances always carry
 * the same fixed message plus a response status, which is ServerUnreachable when the caller gives
 * none.
 */
using System;

namespace DentalServices.LegalDoc
{
	public class LegalDocumentClientException : Exception 
	{
		public LegalDocumentClientException(String message) : base(message) { }
		public LegalDocumentClientException(String message, Exception inner) : base(message, inner) { }
	}

	public class LegalDocumentResponseException : LegalDocumentClientException
	{
		public LegalDocumentResponseException(DocumentsResponseStatus status=DocumentsResponseStatus.ServerUnreachable) : base(MESSAGE) 
		{
			this.LegalDocumentStatus= status;
		}

		public LegalDocumentResponseException(Exception innerException, DocumentsResponseStatus status=DocumentsResponseStatus.ServerUnreachable ) : base(MESSAGE, innerException)
		{ 
		this.LegalDocumentStatus = status;
		}
			

		///<summary>Either the server respond bad or the request is wrong</summary>
		public DocumentsResponseStatus LegalDocumentStatus { get; set; } = DocumentsResponseStatus.ServerUnreachable;
		/// <summary>
		/// Being static, it is set before any instance constructor passes it to the base class.
		/// </summary>
		static readonly string MESSAGE = $"Could not load the requested legal document.";
	}
}
