/*
 * Covers sign-in, refresh and bearer authorization, then the Swagger document. get-authKey
 * exchanges a user name and password for an auth key and a refresh token, and refresh-authKey
 * exchanges a refresh token for a new auth key. StateListStatusAsync shows what a token opens by
 * sending it as a bearer token to get-state-lists. Bad sign-ins and refreshes must answer 400, and
 * an authorized route must answer 401 when it gets no key or a refresh token.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace RevenueDataExchange.WebApi.Tests;

[Collection(nameof(ApiCollection))]
public class SignInTests(ApiFixture api)
{
    [Fact]
    public async Task SignIn_AnswersAnAuthKeyThatOpensAuthorizedEndpoints()
    {
        // Signs in as demo-agency with the fixture's shared password.
        var (status, body) = await ApiFixture.SendAsync(api.Client, HttpMethod.Post, "get-authKey", new { userName = "demo-agency", password = ApiFixture.Password });

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.False(string.IsNullOrEmpty(body.GetProperty("data").GetProperty("refreshToken").GetString()));
        // The returned auth key must be accepted as a bearer token on an authorized route.
        Assert.Equal(HttpStatusCode.OK, await StateListStatusAsync(body.GetProperty("data").GetProperty("authKey").GetString()));
    }

    /// <summary>
    /// Each case pairs a refused sign-in with a fragment of its message: a wrong password, an
    /// unknown user, a disabled application, an expired one and one without a profile.
    /// </summary>
    [Theory]
    [InlineData("demo-agency", "wrong-password", "Invalid Credentials!")]
    [InlineData("unknown-agency", ApiFixture.Password, "Application [unknown-agency] Not Found")]
    [InlineData("inactive-agency", ApiFixture.Password, "Was Disable To Process")]
    [InlineData("expired-agency", ApiFixture.Password, "Has Expired")]
    [InlineData("noprofile-agency", ApiFixture.Password, "Application Profile Was Not Found")]
    public async Task SignIn_IsRefused(string userName, string password, string message)
    {
        var (status, body) = await ApiFixture.SendAsync(api.Client, HttpMethod.Post, "get-authKey", new { userName, password });

        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Contains(message, body.GetProperty("message").GetString());
    }

    [Fact]
    public async Task Refresh_AnswersANewAuthKeyThatOpensAuthorizedEndpoints()
    {
        var (_, signIn) = await ApiFixture.SendAsync(api.Client, HttpMethod.Post, "get-authKey", new { userName = "demo-agency", password = ApiFixture.Password });
        var refreshToken = signIn.GetProperty("data").GetProperty("refreshToken").GetString();

        // authKey is sent empty, so the refresh token and user name alone must be enough to get a
        // new key.
        var (status, body) = await ApiFixture.SendAsync(api.Client, HttpMethod.Post, "refresh-authKey", new { userName = "demo-agency", refreshToken, authKey = "" });

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(HttpStatusCode.OK, await StateListStatusAsync(body.GetProperty("data").GetProperty("authKey").GetString()));
    }

    [Fact]
    public async Task Refresh_RefusesTokensItDidNotIssueForThatUserUnexpired()
    {
        var (_, signIn) = await ApiFixture.SendAsync(api.Client, HttpMethod.Post, "get-authKey", new { userName = "demo-agency", password = ApiFixture.Password });
        var data = signIn.GetProperty("data");
        // Reads the app's own JWT settings so the tokens built below match its issuer and audience
        // exactly.
        var settings = api.Service<Microsoft.Extensions.Options.IOptions<Helpers.JwtSettings>>().Value;
        // Builds a refresh-style token with the audience suffixed "/refresh", the user name claim
        // and token_category Refresh, valid from one hour before expiry until expiry and signed
        // with HMAC-SHA256 under the given key.
        string Sign(string key, DateTime expires) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(settings.Issuer, settings.Audience + "/refresh",
            new[] { new Claim(ClaimTypes.Name, "demo-agency"), new Claim("token_category", "Refresh") }, expires.AddHours(-1), expires,
            new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key)), SecurityAlgorithms.HmacSha256)));

        // Four tokens that must each be refused: an auth key sent as a refresh token, a real
        // refresh token under another user name, a well-formed token signed with a foreign key,
        // and one signed with the real key that expired a minute ago.
        foreach (var (userName, refreshToken) in new[]
                 {
                     ("demo-agency", data.GetProperty("authKey").GetString()),
                     ("inactive-agency", data.GetProperty("refreshToken").GetString()),
                     ("demo-agency", Sign("another-signing-key-that-this-program-never-used", DateTime.UtcNow.AddHours(1))),
                     ("demo-agency", Sign(settings.Key, DateTime.UtcNow.AddMinutes(-1)))
                 })
        {
            var (status, _) = await ApiFixture.SendAsync(api.Client, HttpMethod.Post, "refresh-authKey", new { userName, refreshToken, authKey = "" });
            Assert.Equal(HttpStatusCode.BadRequest, status);
        }
    }

    [Fact]
    public async Task AuthorizedEndpoint_RefusesCallsWithoutAnAuthKeyOrWithARefreshToken()
    {
        var (_, signIn) = await ApiFixture.SendAsync(api.Client, HttpMethod.Post, "get-authKey", new { userName = "demo-agency", password = ApiFixture.Password });

        // No header at all and a refresh token used as the bearer must both get 401, so only auth
        // keys open the route.
        Assert.Equal(HttpStatusCode.Unauthorized, await StateListStatusAsync(null));
        Assert.Equal(HttpStatusCode.Unauthorized, await StateListStatusAsync(signIn.GetProperty("data").GetProperty("refreshToken").GetString()));
    }

    [Fact]
    public async Task Swagger_ListsTheRoutesAndFiltersByTheReferringRole()
    {
        // The unfiltered document must list the sign-in route, and the UI page must load.
        var document = await api.Client.GetStringAsync("swagger/v1/swagger.json");
        Assert.Contains("/api/v1/RevenueDataManagement/get-authKey", document);
        Assert.Contains("swagger-ui", await api.Client.GetStringAsync("swagger/index.html"));

        using var request = new HttpRequestMessage(HttpMethod.Get, "swagger/v1/swagger.json");
        // The role reaches the server only through the Referer query string; the Clerk-filtered
        // document must still answer 200 and include get-state-lists.
        request.Headers.Referrer = new Uri(api.Client.BaseAddress!, "swagger/index.html?role=Clerk");
        using var filtered = await api.Client.SendAsync(request);
        Assert.Equal(HttpStatusCode.OK, filtered.StatusCode);
        Assert.Contains("/api/v1/RevenueDataManagement/get-state-lists", await filtered.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Returns only the status code of get-state-lists and adds a Bearer header only when a key is
    /// given, so null tests the call with no header.
    /// </summary>
    private async Task<HttpStatusCode> StateListStatusAsync(string? authKey)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, "api/v1/RevenueDataManagement/get-state-lists");
        if (authKey is not null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authKey);
        using var response = await api.Client.SendAsync(request);
        return response.StatusCode;
    }
}
