/*
 * Checks the host's routes that need no token. Also checks that an authorized route refuses a
 * request that has no token or a malformed one.
 */
using System.Net;

namespace GarsaLia.Tests;

[Collection("app")]
public class HostTests
{
    private readonly AppFixture _app;

    public HostTests(AppFixture app)
    {
        _app = app;
    }

    [Fact]
    public async Task Home_answers_the_api_name_and_version()
    {
        var (status, body) = await _app.Get("/");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal("garsalia-api", (string)body["message"]);
        Assert.Equal("2.0.0", (string)body["version"]);
    }

    [Fact]
    public async Task Test_route_answers_hello()
    {
        Assert.Equal("Hello, PRMS", (string)(await _app.Get("/api/test")).body["text"]);
    }

    [Fact]
    public async Task An_authorized_route_needs_a_token()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Get("/api/case-types")).status);
        // A token that cannot be parsed is refused the same way as no token at all.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Get("/api/case-types", "not-a-token")).status);
    }
}
