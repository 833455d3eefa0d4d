/*
 * Checks the reference-list endpoints and the access rules around them. Plain GET lists answer
 * rows in a fixed order, the int/ routes either need the X-Api-Key header or are open test
 * samples, and the service layer refuses a caller address that no active row lists. The last test
 * calls GetRemoteIPAddress directly on a hand-built HttpContext to show when X-Forwarded-For
 * replaces the connection address.
 */
using System.Net;
using Microsoft.AspNetCore.Http;
using RevenueDataExchange.WebApi.Interface;

namespace RevenueDataExchange.WebApi.Tests;

[Collection(nameof(ApiCollection))]
public class ListTests(ApiFixture api)
{
    [Theory]
    [InlineData("get-state-lists", "stateName", "Oyo")]
    [InlineData("get-gender-lists", "genderType", "Male")]
    [InlineData("get-maritalStatus-lists", "maritalStatusType", "Single")]
    [InlineData("get-all-agencies-revenue", "revenueCode", "100080021111062")]
    public async Task ReferenceList_AnswersTheDataExchangeRows(string path, string field, string first)
    {
        // Each case gives a route, a field of its rows and the value the first row must hold, so
        // it also fixes the order the list comes back in.
        var (status, body) = await api.GetAsync(path);

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(first, body.GetProperty("data")[0].GetProperty(field).GetString());
    }

    [Fact]
    public async Task LgaList_AnswersOnlyThatStatesLgasAndRefusesStateZero()
    {
        var (status, body) = await api.GetAsync("get-lga-lists?stateId=2");

        Assert.Equal(HttpStatusCode.OK, status);
        // stateId=2 must answer exactly these two LGA names in this order, so rows of other states
        // are filtered out.
        Assert.Equal(new[] { "Abeokuta South", "Ijebu Ode" }, body.GetProperty("data").EnumerateArray().Select(l => l.GetProperty("lgaName").GetString()));
        // A state id of zero is refused with 400 rather than answered as an empty list.
        Assert.Equal(HttpStatusCode.BadRequest, (await api.GetAsync("get-lga-lists?stateId=0")).Status);
    }

    [Fact]
    public async Task LgaTestSample_AnswersWithoutAnAuthKey()
    {
        // Sent straight through the client with no auth header, showing that this test-sample
        // route is open.
        var (status, body) = await ApiFixture.SendAsync(api.Client, HttpMethod.Get, "int/get-lga-lists-test-sample?stateId=3");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal("Osogbo", body.GetProperty("data")[0].GetProperty("lgaName").GetString());
    }

    [Fact]
    public async Task IntLists_NeedsTheApiKey()
    {
        var withKey = await ApiFixture.SendAsync(api.Client, HttpMethod.Get, "int/get-lists", headers: new() { ["X-Api-Key"] = "local-test-api-key" });
        var wrongKey = await ApiFixture.SendAsync(api.Client, HttpMethod.Get, "int/get-lists", headers: new() { ["X-Api-Key"] = "guess" });

        Assert.Equal(HttpStatusCode.OK, withKey.Status);
        // With the right key, the list answers three entries.
        Assert.Equal(3, withKey.Body.GetProperty("data").GetArrayLength());
        Assert.Equal(HttpStatusCode.Unauthorized, wrongKey.Status);
        // A missing header is refused the same way as a wrong key.
        Assert.Equal(HttpStatusCode.Unauthorized, (await ApiFixture.SendAsync(api.Client, HttpMethod.Get, "int/get-lists")).Status);
    }

    [Fact]
    public async Task Service_AnswersOnlyAnAddressThatAnActiveRowLists()
    {
        var manager = api.Service<IServiceManager>();
        // The service is called with a caller address directly; the second address passes, while
        // this one must be refused with a message naming it in brackets.
        var response = await manager.GetStateListAsync("192.0.2.10");

        Assert.True((await manager.GetStateListAsync("198.51.100.7")).Succeeded);
        Assert.False(response.Succeeded);
        Assert.StartsWith("External API Access Refused From This IP Address: [192.0.2.10]", response.Message);
    }

    [Fact]
    public void RemoteAddress_TakesTheForwardedHeaderOnlyFromAProxyOnThisMachine()
    {
        IPAddress RemoteAddress(string caller)
        {
            var context = new DefaultHttpContext();
            context.Connection.RemoteIpAddress = IPAddress.Parse(caller);
            // Every call carries the same forwarded value, and only the connection address changes
            // between cases.
            context.Request.Headers["X-Forwarded-For"] = "198.51.100.7";
            return api.Service<ICustomDbContext>().GetRemoteIPAddress(new HttpContextAccessor { HttpContext = context });
        }

        // From the IPv6 loopback the forwarded address is used; from a non-loopback caller the
        // connection address is kept and the header ignored.
        Assert.Equal(IPAddress.Parse("198.51.100.7"), RemoteAddress("::1"));
        Assert.Equal(IPAddress.Parse("2001:db8::5"), RemoteAddress("2001:db8::5"));
    }
}
