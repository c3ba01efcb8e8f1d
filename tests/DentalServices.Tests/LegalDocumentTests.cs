/*
 * Exercises the legal-document client against a local document server: the full request path, a
 * refused channel, an empty request, and parsing plus validation of a token fetched directly. The
 * served token is unsigned, so the last test builds the validation result by hand to reach the
 * parsing and content checks.
 */
using DentalServices.LegalDoc;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class LegalDocumentTests
{
    /// <summary>
    /// Only the channel and the requested document types vary; every other request field is fixed.
    /// </summary>
    static LegalDocumentRequestParams Request(string channel, params LegalDocType[] docs)
        => new("cad", "generic", channel, "en", "3.3", 1, "any", "gmbh", docs.ToList());

    [Fact]
    public async Task ServedTokenIsUnsignedAndEndsAsInvalidData()
    {
        using var mgr = new LegalDocumentServerMgr(LegalDocumentServerMgr.WebServiceEnvironment.Local);
        var response = await mgr.RequestDocumentsFromServer(Request("release", LegalDocType.Eula, LegalDocType.Privacy));
        // Because the token fails its signature check, the whole request ends as InvalidData and
        // every requested type is reported missing.
        Assert.Equal(DocumentsResponseStatus.InvalidData, response.Status);
        Assert.Equal([LegalDocType.Eula, LegalDocType.Privacy], response.MissingLegalDocuments);
    }

    [Fact]
    public async Task RefusalAndEmptyRequest()
    {
        using var mgr = new LegalDocumentServerMgr(LegalDocumentServerMgr.WebServiceEnvironment.Local);
        Assert.Equal(DocumentsResponseStatus.RequestDenied, (await mgr.RequestDocumentsFromServer(Request("beta", LegalDocType.Eula))).Status);
        await Assert.ThrowsAsync<ArgumentException>(() => mgr.RequestDocumentsFromServer(Request("release")));
    }

    [Fact]
    public async Task ParsesAndValidatesTheTokenBehindTheSignatureCheck()
    {
        var url = "http://localhost:5001/v1/custom?" + LegalDocUtils.BuildQueryParameters(Request("release", LegalDocType.Eula, LegalDocType.Terms));
        using var http = new HttpClient();
        var token = new JsonWebToken(await http.GetStringAsync(url));
        // Wrapping the token and its claims in a TokenValidationResult lets ParseResponse run
        // without any signature check.
        var parsed = LegalDocUtils.ParseResponse(new TokenValidationResult { SecurityToken = token, ClaimsIdentity = new(token.Claims) }, url);

        Assert.Equal([LegalDocType.Eula, LegalDocType.Terms], parsed.LegalDocs.Select(d => d.Type));
        Assert.StartsWith("End-user licence agreement", parsed.LegalDocs[0].Content);
        Assert.True(LegalDocUtils.ValidateDocuments(parsed.LegalDocs));

        // Changing one document's content after parsing makes validation of the set fail.
        parsed.LegalDocs[1].Content += " changed";
        Assert.False(LegalDocUtils.ValidateDocuments(parsed.LegalDocs));
    }
}
