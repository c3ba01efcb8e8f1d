/*
 * Checks that the parser returns the message field of a JSON error body, the Detail part of a gRPC
 * status text, and any other text unchanged.
 */
using DentalServices.Application;

namespace DentalServices.Tests;

public class ErrorMessageParserTests
{
    [Theory]
    [InlineData("{\"code\":5,\"message\":\"Patient not found\"}", "Patient not found")]
    [InlineData("Status(StatusCode=\"NotFound\", Detail=\"no such mesh\")", "no such mesh")]
    [InlineData("plain failure", "plain failure")]
    public void ExtractsTheMessage(string text, string expected)
        => Assert.Equal(expected, new ErrorMessageParser().GetInfoFromErrorMessage(text));
}
