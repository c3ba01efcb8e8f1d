/*
 * Fetches legal documents from one of four environment base URLs and checks them before returning.
 * The constructor builds an HttpClient with a custom certificate callback and loads an embedded EC
 * public key. RequestDocumentsFromServer runs BuildUrl, GetJws with retries, ValidateJws against
 * that key, and then LegalDocUtils.ParseResponse. It then marks requested types that are missing
 * and checks content hashes. It reports most failures as a status on the returned response rather
 * than as exceptions. Dispose releases the client together with its handler.
 */
using welnodor.Maintenance;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;

namespace DentalServices.LegalDoc
{
    public class LegalDocumentServerMgr : IDisposable
    {
        /// <summary>
        /// Holds base64 text that LoadPublicKey decodes and imports as a DER SubjectPublicKeyInfo
        /// key.
        /// </summary>
        internal class PKP
        {
            internal static readonly string _l_d_p = "MIGbMBAGByqGSM49AgEGBSuBBAAjA4GGAAQA6vg/nMDvCirWy8mu9iDQevCJV89+suvbr2Kt7Z+ReeYQ1BCHWEPGbDDUskvhr4AmMXsMI5Ilm7OrvFbwEz7F6f4AilhdDVXDNIQcaDKYf9+2dQ7tSpJ3CmayzKvx3LE/CCZeyvcIfBBYcKOcFuIh2sIL+hEDheyANKxtUaRbCW5lmP0=";
        }

        /// <summary>
        /// Values start at 1, so default(WebServiceEnvironment) is 0 and makes
        /// GetLegalDocumentsServiceBaseUrl throw.
        /// </summary>
        public enum WebServiceEnvironment
        {
            Production = 1,
            Staging = 2,
            Development = 3,
            Local = 4
        }
        private readonly HttpClient client;
        /// <summary>
        /// This value is read only in the constructor, so changing it later does not change the
        /// client timeout.
        /// </summary>
        private int ServerConfigRetrievalTimeoutSec = 100; // That should not take more than 3 seconds for all requests
        /// <summary>
        /// Set once by LoadPublicKey during construction; ValidateJws uses it as the only signing
        /// key.
        /// </summary>
        private SecurityKey securityKey;

        public LegalDocumentServerMgr.WebServiceEnvironment LegalDocumentsServiceEnvironment { get; private set; }
        /// <summary>
        /// Recomputed from the environment on every read; the certificate callback also reads it to
        /// get the expected host.
        /// </summary>
        public string LegalDocumentsUrl
        {
            get
            {
                return GetLegalDocumentsServiceBaseUrl(this.LegalDocumentsServiceEnvironment);
            }
        }

        /// <summary>
        /// Maps each environment to its fixed base URL; any other value throws ArgumentException.
        /// </summary>
        private string GetLegalDocumentsServiceBaseUrl(WebServiceEnvironment env)
        {
            switch (env)
            {
                case WebServiceEnvironment.Production:
                    return "https://legaldocsrv.example/v1";
                case WebServiceEnvironment.Staging:
                    return "https://legaldocsrv-staging.example/v1";
                case WebServiceEnvironment.Development:
                    return "https://legaldocsrv-dev.example/v1";
                case WebServiceEnvironment.Local:
                    return "http://localhost:5001/v1";
                default:
                    throw new ArgumentException("Invalid environment", nameof(env));
            }
        }
        /// <summary>
        /// Endpoint URLs formed by appending one path segment to the base URL through UrlCombine.
        /// </summary>
        internal string CookieInformationUrl { get { return LegalDocUtils.UrlCombine(this.LegalDocumentsUrl, "cookies"); } }
        internal string CustomDocumentUrl { get { return LegalDocUtils.UrlCombine(this.LegalDocumentsUrl, "custom"); } }
        internal string EulaUrl { get { return LegalDocUtils.UrlCombine(this.LegalDocumentsUrl, "eula"); } }
        internal string PrivacyPolicyUrl { get { return LegalDocUtils.UrlCombine(this.LegalDocumentsUrl, "privacy"); } }
        internal string TermsAndConditionsUrl { get { return LegalDocUtils.UrlCombine(this.LegalDocumentsUrl, "terms"); } }

        /// <summary>
        /// Passing true to HttpClient makes the client own the handler, so Dispose frees both.
        /// Every HTTPS connection goes through LegalDocsServerCertValidation. LoadPublicKey runs
        /// last, and a malformed key throws out of the constructor.
        /// </summary>
        public LegalDocumentServerMgr(WebServiceEnvironment legalDocumentsServiceEnvironment)
        {
            this.LegalDocumentsServiceEnvironment = legalDocumentsServiceEnvironment;
            HttpClientHandler handler = new HttpClientHandler()
            {
                CheckCertificateRevocationList = true, //We would like to control all requests, even if that takes a bit longer (only happens once day).
                ServerCertificateCustomValidationCallback = this.LegalDocsServerCertValidation
            };

            client = new HttpClient(handler, true)
            {
                Timeout = TimeSpan.FromSeconds(ServerConfigRetrievalTimeoutSec)
            };

            LoadPublicKey();
        }

        #region IDisposable Support
        public void Dispose()
        {
            this.client?.Dispose();
        }
        #endregion

        /// <summary>
        /// The base64 text is decoded to DER, imported into a new ECDsa instance and wrapped as an
        /// ECDsaSecurityKey; the byte count read is not used.
        /// </summary>
        private void LoadPublicKey()
        {
            byte[] pubKeyInDerFormat = Convert.FromBase64String(PKP._l_d_p);
            ECDsa ecdsa = ECDsa.Create();
            ecdsa.ImportSubjectPublicKeyInfo(pubKeyInDerFormat, out int bytesRead);
            securityKey = new ECDsaSecurityKey(ecdsa);
        }

        /// <summary>
        /// A null request or an empty RequestedDocuments list throws ArgumentException; every later
        /// failure becomes a response status. Transport failures map to ServerUnreachable, or to
        /// the status carried by LegalDocumentResponseException. An invalid token or unparsable
        /// payload gives InvalidData. Missing types give NotFound or PartiallyNotFound. A hash
        /// mismatch on an Ok response also gives InvalidData.
        /// </summary>
        public async Task<LegalDocumentResponse> RequestDocumentsFromServer(LegalDocumentRequestParams request)
        {
            if (request == null)
            {
                throw new ArgumentException("The request is null");
            }
            if (request.RequestedDocuments == null || request.RequestedDocuments.Count == 0)
            {
                throw new ArgumentException("The request does not request any documents.");
            }

            LegalDocumentResponse response = null;
            var url = BuildUrl(request);
            string jws = "";
            TokenValidationResult tokenValidationResult = null;

            try
            {
                // Usage counters, one of them keyed by the full request URL.
                SolverenAppInfo.GetStatisticsLogUsage("LegalDocumentServer.Request");
                SolverenAppInfo.GetStatisticsLogUsage("LegalDocumentServer.RequestURL." + url);
                LegalDocUtils.LegalDocsAddSessionEvent(nameof(RequestDocumentsFromServer), url);

                // A retry count of 3 allows up to five requests; see GetJws.
                jws = await GetJws(url, retryCount: 3);
                if (jws == null)
                {
                    LegalDocUtils.LegalDocsAddSessionEvent(nameof(RequestDocumentsFromServer) + "ReceivedNoResult", url);
                    return new LegalDocumentResponse(DocumentsResponseStatus.ServerUnreachable, request.RequestedDocuments, request, url);
                }
                else
                {
                    LegalDocUtils.LegalDocsAddSessionEvent(nameof(RequestDocumentsFromServer) + "ReceivedResult", url);
                }
            }
            catch (LegalDocumentResponseException exc)
            {
                LegalDocUtils.LegalDocsAddError(nameof(RequestDocumentsFromServer) + "_LegalDocumentResponseException", exc, url);
                return new LegalDocumentResponse(exc.LegalDocumentStatus, request.RequestedDocuments, request, url, exceptionInCaseOfError: exc);
            }
            catch (Exception exc)
            {
                LegalDocUtils.LegalDocsAddError(nameof(RequestDocumentsFromServer) + "Exception", exc, url);
                return new LegalDocumentResponse(DocumentsResponseStatus.ServerUnreachable, request.RequestedDocuments, request, url, exceptionInCaseOfError: exc);
            }

            // A null result, from a null token or a validation exception, is treated the same as
            // an invalid token.
            tokenValidationResult = await ValidateJws(jws, url);
            if (tokenValidationResult != null && tokenValidationResult.IsValid)
            {
                try
                {
                    // ParseResponse logs and rethrows on failure; the catch below turns that into
                    // InvalidData.
                    response = LegalDocUtils.ParseResponse(tokenValidationResult, url);
                    if( response == null || response.LegalDocs == null )
                    {
                        response = new LegalDocumentResponse(DocumentsResponseStatus.InvalidData, request.RequestedDocuments, request, url);
                    }
                    else
                    {
                        response.FromRequest = request;
                        List<LegalDocType> missing_request_docs = new List<LegalDocType>();
                        // A requested type counts as missing when no non-null returned document
                        // has that Type. Requesting A and B and receiving only A gives missing
                        // [B], so 1 of 2 yields PartiallyNotFound. Duplicates are counted
                        // separately, so requesting A twice and receiving nothing gives 2 of 2,
                        // which is NotFound.
                        foreach (LegalDocType requestedDoc in request.RequestedDocuments)
                        {
                            if (!response.LegalDocs.Any(responseDoc => responseDoc != null && responseDoc.Type == requestedDoc)){
                                missing_request_docs.Add(requestedDoc);
                            }
                        }
                        response.MissingLegalDocuments = missing_request_docs;
                        // When nothing is missing the status stays as it was deserialized.
                        if (missing_request_docs.Count > 0)
                        {
                            if (missing_request_docs.Count == request.RequestedDocuments.Count) response.Status = DocumentsResponseStatus.NotFound;
                            else response.Status = DocumentsResponseStatus.PartiallyNotFound;
                        }
                    }                    
                }
                catch (Exception exc)
                {
                    LegalDocUtils.LegalDocsAddError(nameof(RequestDocumentsFromServer) + "ValidateJwsException", exc, url);
                    response = new LegalDocumentResponse(DocumentsResponseStatus.InvalidData, request.RequestedDocuments, request, url, exceptionInCaseOfError: exc);
                }
            }
            else
            {
                return new LegalDocumentResponse(DocumentsResponseStatus.InvalidData, request.RequestedDocuments, request, url);
            }

            if (response == null)
            {
                response = new LegalDocumentResponse(DocumentsResponseStatus.InvalidData, request.RequestedDocuments, request, url);
            }
            else
            {
                // Non-Ok responses, including PartiallyNotFound, are returned without hash
                // validation.
                if (response.Status != DocumentsResponseStatus.Ok) return response;
                // Hashes are checked against the decompressed content that ParseResponse stored.
                if (!LegalDocUtils.ValidateDocuments(response.LegalDocs))
                {
                    LegalDocUtils.LegalDocsAddError(nameof(RequestDocumentsFromServer) + "ValidateDocumentsFailed", null, url);
                    response = new LegalDocumentResponse(DocumentsResponseStatus.InvalidData, request.RequestedDocuments, request, url);
                }
                else
                {
                    SolverenAppInfo.GetStatisticsLogUsage("LegalDocumentServer.ReceivedValidDocument");
                    SolverenAppInfo.GetStatisticsLogUsage("LegalDocumentServer.ReceivedValidDocumentFromURL." + url);
                }
            }

            return response;
        }

        private string BuildUrl(LegalDocumentRequestParams request)
        {
            var parameter = LegalDocUtils.BuildQueryParameters(request);
            // Requests always go to the custom-document endpoint, with the query string appended.
            return CustomDocumentUrl + "?" + parameter;
        }

        /// <summary>
        /// A 200 returns the body, or an empty string when there is no content. A 403 maps to
        /// RequestDenied and a 401 to UserDoesNotHavePermission. Any other status waits 2 seconds
        /// and recurses with retryCount minus one until it drops below zero. Starting at 3, calls
        /// run with 3, 2, 1, 0 and -1, so five requests and four waits. A transport failure from
        /// SendAsync is not retried.
        /// </summary>
        private async Task<string> GetJws(string url, int retryCount)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                HttpResponseMessage response;
                try
                {
                    response = await this.client.SendAsync(request);
                }
                catch (HttpRequestException requestException)
                {
                    // StatusCode is nullable and is usually empty when no HTTP response arrived.
                    var responseStatus = requestException.StatusCode;
                    LegalDocUtils.LegalDocsAddError($"GetJws.SendAsync failed with {nameof(responseStatus)}={responseStatus}", requestException, url);
                    throw new LegalDocumentResponseException(DocumentsResponseStatus.ServerUnreachable);
                }

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string resultContent = "";
                    if (response.Content != null)
                    {
                        resultContent = await response.Content.ReadAsStringAsync();
                    }
                    return resultContent;
                }
                else if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new LegalDocumentResponseException(DocumentsResponseStatus.RequestDenied);
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new LegalDocumentResponseException(DocumentsResponseStatus.UserDoesNotHavePermission);
                }
                else
                {
                    if (retryCount >= 0)
                    {
                        await Task.Delay(2000);
                        return await GetJws(url, retryCount - 1);
                    }
                    else
                    {
                        throw new LegalDocumentResponseException(DocumentsResponseStatus.ServerUnreachable);
                    }
                }
            }
            catch (LegalDocumentResponseException)
            {
                throw;
            }
            catch (Exception exc)
            {
                LegalDocUtils.LegalDocsAddError("GetJws failed", exc, url);
                throw new LegalDocumentResponseException(exc, DocumentsResponseStatus.ServerUnreachable);
            }
        }

        /// <summary>
        /// A request is accepted only with no SSL policy errors, a certificate and chain present,
        /// and a subject of exactly "CN=" plus the configured base URL's host. A chain rebuilt from
        /// the presented certificates must also succeed. A subject with extra parts such as
        /// "CN=host, O=x" fails the exact comparison. Any thrown exception is logged and turned
        /// into false, which makes HttpClient abort the request.
        /// </summary>
        private bool LegalDocsServerCertValidation(HttpRequestMessage request, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslErrors)
        {
            var url = request.RequestUri.ToString();
            try
            {
                // The expected host comes from the configured environment, not from the request
                // URI.
                var serverUri = new System.Uri(this.LegalDocumentsUrl, UriKind.Absolute);
                if (sslErrors != SslPolicyErrors.None)
                    throw new LegalDocumentResponseException(new Exception($"ssl certificate for \"{url}\" is not valid: {sslErrors}"), DocumentsResponseStatus.InvalidCertificate);

                if (certificate == null || chain == null)
                    throw new LegalDocumentResponseException(new Exception($"no certificate for \"" + url + "\" given"), DocumentsResponseStatus.InvalidCertificate);

                if (!certificate.Subject.Equals("CN=" + serverUri.Host))
                    throw new LegalDocumentResponseException(new Exception("certificate is invalid"), DocumentsResponseStatus.InvalidCertificate);

                X509Chain ch = new X509Chain();
                X509ChainElementCollection elementCollection = chain.ChainElements;

                // Only the middle certificates are added as extra store entries. For leaf,
                // intermediate and root that is just the intermediate, so the root must already be
                // trusted for Build to succeed.
                for (int i = 1; i < elementCollection.Count - 1; i++)
                {
                    ch.ChainPolicy.ExtraStore.Add(elementCollection[i].Certificate);
                }
                try
                {
                    if (!ch.Build(elementCollection[0].Certificate))
                        throw new LegalDocumentResponseException(new Exception($"certificate for \"" + url + "\" not valid"), DocumentsResponseStatus.InvalidCertificate);
                }
                catch (Exception e)
                {
                    throw new LegalDocumentResponseException(e, DocumentsResponseStatus.InvalidCertificate);
                }
                return true;
            }
            catch (Exception exc)
            {
                LegalDocUtils.LegalDocsAddError(nameof(LegalDocsServerCertValidation) + " failed", exc, url);
                return false;
            }
        }

        /// <summary>
        /// Only the signature is checked against the embedded key; lifetime, audience and issuer
        /// checks are turned off. A null token returns null. An exception is logged and also
        /// returns null, and the caller checks IsValid on any non-null result.
        /// </summary>
        private async Task<TokenValidationResult> ValidateJws(string token, string urlLoadedFromForErrorTracking)
        {
            if (token == null) return null;

            var parameters = new TokenValidationParameters
            {
                IssuerSigningKeys = new[] { securityKey },
                ValidateLifetime = false,
                ValidateAudience = false,
                ValidateIssuer = false
            };

            var handler = new Microsoft.IdentityModel.JsonWebTokens.JsonWebTokenHandler();
            try
            {
                return await handler.ValidateTokenAsync(token, parameters);
            }
            catch (Exception exc)
            {
                LegalDocUtils.LegalDocsAddError(nameof(ValidateJws) + " could not load public key for LegalDocumentsServer", exc, urlLoadedFromForErrorTracking);
                return null;
            }
        }
    }

    /// <summary>
    /// Parse&lt;T&gt; takes the element's raw JSON text and deserializes it with default
    /// JsonSerializer options, which match property names case-sensitively. A JSON null gives null,
    /// which ParseResponse rejects.
    /// </summary>
    public static class LegalDocumentesServerMgrExtensions
    {
        public static T Parse<T>(this JsonElement jsonElement)
        {
            return JsonSerializer.Deserialize<T>(jsonElement.GetRawText());
        }
    }

}
