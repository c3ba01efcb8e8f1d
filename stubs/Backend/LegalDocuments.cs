// Part of the cloud-backend stand-in: the legal-documents endpoint.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Backend;

/// <summary>
/// GET /v1/custom?docs=Eula,Privacy&amp;channelId=release...: answers one compact token whose "Content" claim lists
/// the requested documents (gzip + base64 content, SHA-256 hex hash, version). No signing key is made for the
/// client's built-in public key, so the token goes unsigned. Channels other than "release" are refused with 403.
/// </summary>
public static class LegalDocuments
{
    public static readonly Dictionary<string, string> Texts = new()
    {
        ["Cookies"] = "Cookies: this workstation stores only the cookies it needs to sign in.",
        ["Eula"] = "End-user licence agreement of the dental services, version 1.",
        ["Privacy"] = "Privacy policy: scans are processed only to compute the requested result.",
        ["Terms"] = "Terms and conditions of the dental cloud services.",
    };

    public static void Map(WebApplication app) => app.MapGet("/v1/custom", (string docs, string channelId) =>
    {
        if (channelId != "release")
            return Results.StatusCode(StatusCodes.Status403Forbidden);
        var legalDocs = (docs ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Where(Texts.ContainsKey)
            .Select(type => new { Type = type, Content = Compress(Texts[type]), Hash = Sha256Hex(Texts[type]), Version = "1" });
        var content = JsonSerializer.Serialize(new { LegalDocs = legalDocs, Status = 0 });
        var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Claims = new Dictionary<string, object> { ["Content"] = content }
        });
        return Results.Text(token);
    });

    static string Compress(string text)
    {
        using var output = new MemoryStream();
        using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
            gzip.Write(Encoding.UTF8.GetBytes(text));
        return Convert.ToBase64String(output.ToArray());
    }

    static string Sha256Hex(string text) => Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
}
