/*
 * Helpers for the legal document client. They log errors and session events, build the request
 * query string, and turn a validated token's Content claim into a LegalDocumentResponse.
 * ParseResponse deserializes that claim and decompresses each document's content in place.
 * ValidateDocuments then checks the content against its SHA-256 hash, so the hash covers the
 * decompressed text. The URL and enum helpers shape request addresses and parameter values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DentalConfig;
using DentalConfig.Utils;
using DentalServices.LegalDoc;
using System.Security.Cryptography;
using System.Web;
using Microsoft.IdentityModel.Tokens;
using System.Text.Json;
using DentalConfig.Compression;

namespace DentalServices.LegalDoc
{
    public static class LegalDocUtils
    {
        /// <summary>
        /// Query parameter names written by BuildQueryParameters; the Content claim name below is
        /// the key ParseResponse reads from the token.
        /// </summary>
        internal const string QueryParameterProduct = "product";
        internal const string QueryParameterProductVersion = "productVersion";
        internal const string QueryParameterBrandingId = "brandingId";
        internal const string QueryParameterChannelId = "channelId";
        internal const string QueryParameterLanguageId = "languageId";
        internal const string QueryParameterEngineBuild = "engineBuild";
        internal const string QueryParameterLicenseModel = "licenseModel";
        internal const string QueryParameterEntity = "entity";
        internal const string QueryParameterDocs = "docs";
        internal const string QueryParameterLoginUserHash = "loginUserHash";
        internal const string QueryParameterClientStartGuid = "clientStartGuid";
        internal const string QueryParameterClientStartTime = "clientStartTime";
        internal const string JwsClaimLegaldocs = "Content";

        /// <summary>
        /// Cancellation-like failures are only recorded as a session event and return early. Every
        /// other failure is reported as an online service error and then logged as a session event.
        /// </summary>
        public static void LegalDocsAddError(string messageUntranslatedForLogs, Exception exc = null, string UrlOfRequestIncludingRequestParams = null)
        {
            if( exc != null && ExceptionHelper.IsOperationCancelledExceptionOrSimilarCause(exc, false) )
            {
                //e.g. HttpRequestException: The SSL connection could not be established, see inner exception.
                //--> SocketException (10054): An existing connection was forcibly closed by the remote host.
                ErrorReporting.AddSessionEvent($"LegalDocsClientCancelled(Message=\"{messageUntranslatedForLogs}\", Url=\"{UrlOfRequestIncludingRequestParams}\", Exception=\"{ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(exc)}\")");
                //do not report to ErrorReporting.HandleExceptionHiddenButReportAsOnlineServiceError,because the connection was already closed, and I do not want to see those amessages in our exceptions reporting.
                return;
            }
            // A null exception or one of another type is replaced by a new
            // LegalDocumentClientException that carries only the message; the original is not
            // attached as inner exception.
            if (exc == null || !(exc is LegalDocumentClientException))
            {
                exc = new LegalDocumentClientException(messageUntranslatedForLogs);
            }

            ErrorReporting.HandleExceptionHiddenButReportAsOnlineServiceError(exc, "LegalDocsAddError_"+messageUntranslatedForLogs);
            ErrorReporting.AddSessionEvent($"LegalDocsClientError(ErrorMessage=\"{messageUntranslatedForLogs}\",  Url=\"{UrlOfRequestIncludingRequestParams}\", Exception=\"{ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(exc)}\")");
        }

        public static void LegalDocsAddSessionEvent(string computerReadableMessagePrefix, string UrlOfRequestIncludingRequestParams = null)
            {
            ErrorReporting.AddSessionEvent($"LegalDocsClientInformation(Message=\"{computerReadableMessagePrefix}\", Url=\"{UrlOfRequestIncludingRequestParams}\")");
        }

        /// <summary>
        /// Returns true for an empty list, false for a null list, and stops at the first document
        /// that fails, without checking the rest.
        /// </summary>
        public static bool ValidateDocuments(List<LegalDocument> documents)
        {
            if (documents == null)
            {
                LegalDocUtils.LegalDocsAddSessionEvent($"Received documents are null. Cannot validate");
                return false;
            }

            foreach (var legalDoc in documents)
            {
                if (!LegalDocUtils.ValidateDocument(legalDoc))
                {
                    LegalDocUtils.LegalDocsAddSessionEvent($"Document {legalDoc.Type} ({legalDoc.Hash}) could not be validated. Skipping validation for all following documents...");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A document passes only if it is non-null, has a hash, and its content hashes to exactly
        /// that string.
        /// </summary>
        public static bool ValidateDocument(LegalDocument document)
        {
            if (document == null)
            {
                LegalDocUtils.LegalDocsAddSessionEvent("Cannot validate document that is 'null'");
                return false;
            }

            if (document.Hash == null)
            {
                LegalDocUtils.LegalDocsAddSessionEvent("Document does not provide a hash.");
                return false;
            }

            // String != is ordinal and case-sensitive, so the stored hash must be the same 64
            // lowercase hex characters that CreateContentHash produces.
            if (LegalDocUtils.CreateContentHash(document.Content) != document.Hash)
            {
                LegalDocUtils.LegalDocsAddSessionEvent("The hash of the legal document did not match");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the content with SHA-256 and writes each of the 32 bytes as
        /// two lowercase hex digits, e.g. 0xAB becomes "ab".
        /// </summary>
        static string CreateContentHash(string documentContent)
        {
            using (var sha = SHA256.Create())
            {
                byte[] contentAsBytes = Encoding.UTF8.GetBytes(documentContent);
                byte[] hash = sha.ComputeHash(contentAsBytes);
                var hashAsString = new StringBuilder();
                foreach (byte b in hash)
                {
                    hashAsString = hashAsString.Append(b.ToString("x2")); //Format convention is in productive environment lower case, only lever case A,B,C,D,E and F can appear right now
                }
                return hashAsString.ToString();
            }
        }

        /// <summary>
        /// ParseQueryString(string.Empty) yields a collection whose ToString URL-encodes names and
        /// values and keeps the order they were added. Enum values are lowercased, and the start
        /// time uses the ISO 8601 round-trip "O" format.
        /// </summary>
        public static string BuildQueryParameters(LegalDocumentRequestParams request)
        {
            var queryParameters = HttpUtility.ParseQueryString(string.Empty);

            queryParameters.Add(QueryParameterProduct, request.Product);
            queryParameters.Add(QueryParameterProductVersion, request.ProductVersionString);
            queryParameters.Add(QueryParameterBrandingId, request.BrandingId);
            queryParameters.Add(QueryParameterChannelId, LegalDocUtils.EnumToStringLower(request.ChannelId));
            queryParameters.Add(QueryParameterLanguageId, request.LanguageId);
            queryParameters.Add(QueryParameterEngineBuild, request.EngineBuild.ToString());
            queryParameters.Add(QueryParameterLicenseModel, LegalDocUtils.EnumToStringLower(request.LicenseModel));
            queryParameters.Add(QueryParameterEntity, LegalDocUtils.EnumToStringLower(request.Entity));
            queryParameters.Add(QueryParameterLoginUserHash, ErrorReporting.GetMetaData("WebPortalClient.LoginUserHash"));            
            queryParameters.Add(QueryParameterClientStartGuid, ErrorReporting.StartGuid);
            queryParameters.Add(QueryParameterClientStartTime, ErrorReporting.StartTime.ToString("O"));
            
            // The requested types are joined last as their enum names, not lowercased.
            string documentList = BuildDocumentListString(request.RequestedDocuments);
            queryParameters.Add(QueryParameterDocs, documentList);

            return queryParameters.ToString();
        }

        static string BuildDocumentListString(IEnumerable<LegalDocType> requestedDocs)
        {
            // A null list yields an empty docs value rather than a missing parameter.
            if (requestedDocs == null) return string.Empty;

            return string.Join(",", requestedDocs);
        }

        /// <summary>
        /// Reads the Content claim, parses it as JSON and deserializes it into a response. It
        /// stamps the request URL on the result and guarantees a non-null LegalDocs list. Any
        /// failure along the way is logged through LegalDocsAddError and rethrown, so callers must
        /// catch it.
        /// </summary>
        public static LegalDocumentResponse ParseResponse(Microsoft.IdentityModel.Tokens.TokenValidationResult result, string urlOfRequestIncludingRequestParams)
        {
            try
            {
                object content;
                try
                {
                    // The Claims indexer throws KeyNotFoundException when the claim is absent; it
                    // is rethrown as a client exception that keeps the original as inner.
                    content = result.Claims[LegalDocUtils.JwsClaimLegaldocs];
                }
                catch (System.Collections.Generic.KeyNotFoundException e)
                {
                    throw new LegalDocumentClientException($"The JWS token from the LegalDocumentServer does not contain the required \"{LegalDocUtils.JwsClaimLegaldocs}\" claim:\n{e.ToString()}", e);
                }
                if (content == null) throw new LegalDocumentClientException("The JWS token from the LegalDocumentServer is null");
                // The claim object's ToString must be JSON text for the parse to work.
                var json = JsonDocument.Parse(content.ToString());
                LegalDocumentResponse parsed_response = json.RootElement.Parse<LegalDocumentResponse>();
                if (parsed_response == null) throw new LegalDocumentClientException("Cannot parse the response from the LegalDocumentServer. The response content is null");
                parsed_response.URLOfRequest = urlOfRequestIncludingRequestParams;
                if (parsed_response.LegalDocs == null)
                {
                    // An absent document list becomes empty so callers can enumerate it safely.
                    parsed_response.LegalDocs = new List<LegalDocument>();
                }
                else
                {
                    foreach( LegalDocument doc in parsed_response.LegalDocs)
                    {
                        // Content is replaced in place; hash validation later runs on this
                        // decompressed text.
                        doc.Content = DecompressStringClaim(doc.Content);
                    }
                }
                return parsed_response;
            }
            catch (Exception exc)
            {
                LegalDocUtils.LegalDocsAddError(nameof(ParseResponse), exc, urlOfRequestIncludingRequestParams);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Base64-decodes the text, decompresses the bytes and reads the result as UTF-8. Invalid
        /// base64 throws FormatException, which ParseResponse logs and rethrows.
        /// </summary>
        static string DecompressStringClaim(string compressedString)
        {
            string msg = "";
            byte[] decompressedBytes = Compressor.DecompressBytes(Convert.FromBase64String(compressedString));
            msg = Encoding.UTF8.GetString(decompressedBytes);
            return msg;
        }

        /// <summary>
        /// Trims trailing slashes from the first part and leading ones from the second, then joins
        /// them with exactly one slash: "base/v1/" and "/custom" give "base/v1/custom". Null parts
        /// count as empty, so two nulls give "/".
        /// </summary>
        public static string UrlCombine(string uri1, string uri2)
        {
            uri1 = (uri1 == null ? "" : uri1.TrimEnd('/'));
            uri2 = (uri2 == null ? "" : uri2.TrimStart('/'));

            return string.Format("{0}/{1}", uri1, uri2);
        }

        // Useful for 'converting' enum to XML REST API parameters. If name of enum does not match one of the XML REST API parameters, 'whatever'.
        public static string EnumToString<EnumType>(EnumType o)
        {
            return o.ToString();
        }

        public static string EnumToStringLower<EnumType>(EnumType o)
        {
            // ToLower uses the current culture.
            return o.ToString().ToLower();
        }

        // Useful for 'converting' XML responses to enums. If value does not match one of the enum values, fallbackValue is being returned.
        public static T StringToEnum<T>(string value, T fallbackValue) where T : struct, Enum
        {
            T returnValue = fallbackValue;
            if (Enum.TryParse<T>(value, true, out returnValue))
            {
                return returnValue;
            }
            else
            {
                return fallbackValue;
            }
        }
    }
}
