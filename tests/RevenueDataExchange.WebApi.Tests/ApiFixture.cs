/*
 * Starts the program and a second web app on free ports, points the program at a fresh test
 * database, seeds that database, and hands tests HTTP clients and request builders.
 * InitializeAsync runs the steps in order: start the second app to learn its URL, drop the old
 * database, start the program, seed rows that hold that URL, and then sign in. SendAsync is the
 * one path every request takes, and it returns the status with the parsed JSON body. ExecuteAsync
 * opens a fresh connection for each statement, so seeding shares no connection or transaction.
 * ApiCollection lets test classes in the collection share one fixture, one server and one
 * database.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using RevenueDataExchange.WebApi.Helpers;

namespace RevenueDataExchange.WebApi.Tests;

/// <summary>
/// Runs the real program on Kestrel (so the controller sees a real socket's address) against its
/// own MariaDB database and the DataExchange stand-in, and signs in the seeded client.
/// </summary>
public sealed class ApiFixture : IAsyncLifetime
{
    public const string Password = "demo-password";
    public const string AccessKey = "demo-access-key";
    private const string Database = "RevenueDataExchangeTests";
    private const string Server = "Server=127.0.0.1;Port=3306;User=rde;Password=rde-local-password";

    private WebApplicationFactory<Program> _factory = null!;
    private Microsoft.AspNetCore.Builder.WebApplication _stub = null!;

    public HttpClient Client { get; private set; } = null!;
    public HttpClient Authorized { get; private set; } = null!;
    public string StubUrl { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // Port 0 lets the OS pick a free port, so the real address has to be read back from the
        // server's address feature after it starts.
        _stub = DataExchange.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
        await _stub.StartAsync();
        StubUrl = _stub.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

        // This connects without a database name because the database being dropped may not exist.
        // Dropping it clears rows left by an earlier run.
        await ExecuteAsync($"DROP DATABASE IF EXISTS `{Database}`", database: false);
        // The variable must be set before the factory is built, because standard configuration
        // maps the double underscore to ConnectionStrings:DefaultConnection when the program reads
        // its settings.
        Environment.SetEnvironmentVariable("ConnectionStrings__DefaultConnection", $"{Server};Database={Database}");
        _factory = new WebApplicationFactory<Program>();
        // Kestrel on a loopback socket, rather than the in-memory test server, lets requests reach
        // the controller with a real remote IP. The seeded IP columns are compared against that
        // IP.
        _factory.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
        _factory.StartServer();
        Client = _factory.CreateClient();

        // Seeding runs after StartServer and before signing in, because the Authorized client
        // needs the seeded demo-agency row to get a key.
        await SeedAsync();
        Authorized = _factory.CreateClient();
        Authorized.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await SignInAsync("demo-agency"));
    }

    public async Task DisposeAsync()
    {
        await _factory.DisposeAsync();
        await _stub.DisposeAsync();
    }

    /// <summary>
    /// Each call resolves from a new scope, so scoped services can be used outside any request.
    /// </summary>
    public T Service<T>() where T : notnull => _factory.Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    public async Task<string> SignInAsync(string userName)
    {
        var (status, body) = await SendAsync(Client, HttpMethod.Post, "get-authKey", new { userName, password = Password });
        Assert.Equal(HttpStatusCode.OK, status);
        return body.GetProperty("data").GetProperty("authKey").GetString()!;
    }

    public Task<(HttpStatusCode Status, JsonElement Body)> GetAsync(string path) => SendAsync(Authorized, HttpMethod.Get, path);

    public Task<(HttpStatusCode Status, JsonElement Body)> PostAsync(string path, object? request = null) => SendAsync(Authorized, HttpMethod.Post, path, request);

    public static async Task<(HttpStatusCode Status, JsonElement Body)> SendAsync(HttpClient client, HttpMethod method, string path, object? request = null,
        Dictionary<string, string>? headers = null)
    {
        // Every path is relative to the controller's route prefix. A null request sends no body at
        // all rather than the JSON null.
        using var message = new HttpRequestMessage(method, $"api/v1/RevenueDataManagement/{path}")
        {
            Content = request is null ? null : JsonContent.Create(request)
        };
        foreach (var header in headers ?? new())
            message.Headers.Add(header.Key, header.Value);

        using var response = await client.SendAsync(message);
        var text = await response.Content.ReadAsStringAsync();
        // An empty body yields a default JsonElement. Clone detaches the root from the parsed
        // document so the element stays readable on its own.
        return (response.StatusCode, text.Length == 0 ? default : JsonDocument.Parse(text).RootElement.Clone());
    }

    /// <summary>
    /// The date and codes are fixed, so only the reference, revenue code, amount and assessment
    /// number vary between payments.
    /// </summary>
    public static object Payment(string reference, string revenueCode = "100080021111062", decimal amount = 1000, string? assessmentNo = null) => new
    {
        providerCode = "XPSL", channelCode = "POS", paymentRefNumber = reference, paymentDate = "2026-12-14T10:00:00", amountPaid = amount,
        payerName = "Acme Ltd", payerId = "C0000001", paymentMethodCode = "01", paymentValueStatusCode = "00", valueStatus = "Cleared",
        receiptNo = "RC-" + reference, revenueCode, revenueName = "Direct assessment", agencyCode = "100080021110000",
        agencyName = "BOARD OF INTERNAL REVENUE", bankCode = "214", bankName = "FCMB", postedBy = "teller", assessmentNo
    };

    /// <summary>
    /// The count is taken from the array, so it always matches the number of reports sent.
    /// </summary>
    public static object Report(params object[] payments) => new { merchantCode = "OYSS", collectionReportCount = payments.Length, collectionReports = payments };

    private async Task SeedAsync()
    {
        const string client = "INSERT INTO ClientCredentials (UserName, Password, EmailAddress, IsActive, MethodName, IPAddress, ServiceUrl, PlatFormCode, ExternalApiCode, ExternalApiName, InternalTokenRequired) "
            + "VALUES (@user, @password, 'it@agency.example', @active, 'checkAccountStatus', @ip, @url, 'DEMO', 'DEMO-API', 'DemoAgency', 0)";
        const string profile = "INSERT INTO ApplicationProfiles (Username, ClientCode, IsActive, ExpiryDate) VALUES (@user, 'DEMO-API', 1, @expiry)";

        // This seeds five clients that differ in one respect each: active, inactive, expired
        // profile, no profile, and a different IP with no profile. A null expiry skips the profile
        // row, so three of the five get one.
        foreach (var (user, active, expiry, ip) in new (string, bool, DateTime?, string)[]
                 {
                     ("demo-agency", true, DateTime.UtcNow.AddYears(1), "127.0.0.1"), ("inactive-agency", false, DateTime.UtcNow.AddYears(1), "127.0.0.1"),
                     ("expired-agency", true, DateTime.UtcNow.AddDays(-1), "127.0.0.1"), ("noprofile-agency", true, null, "127.0.0.1"),
                     ("other-agency", true, null, "198.51.100.7")
                 })
        {
            await ExecuteAsync(client, parameters: new()
            {
                ["@user"] = user, ["@password"] = EncryptionHelper.HashPassword(Password), ["@active"] = active, ["@url"] = StubUrl, ["@ip"] = ip
            });
            if (expiry is not null)
                await ExecuteAsync(profile, parameters: new() { ["@user"] = user, ["@expiry"] = expiry });
        }

        // These rows share Id 1 and link merchant, endpoint, authentication and access. That link
        // is what lets Headers pass for get-receipts-details. The access key is stored only as a
        // hash.
        await ExecuteAsync("INSERT INTO Merchant (Id, MerchantCode, MerchantName, CreatedOn) VALUES (1, 'OYSS', 'Demo Revenue Service', NOW())");
        await ExecuteAsync("INSERT INTO EndPointName (Id, MethodName, ServiceUrl, MerchantId, CreatedOn) VALUES (1, 'get-receipts-details', @url, 1, NOW())",
            parameters: new() { ["@url"] = StubUrl });
        await ExecuteAsync("INSERT INTO Authentication (Id, MerchantId, SecretKey, ClientName, PlatFormCode, PlatFormName, IsActive, UserName, PasswordHash, IPAddress, "
            + "InternalTokenRequired, IsCallerInternal, SwaggerUserName, SwaggerPassword, CreatedOn, CreatedBy, ModifiedBy) "
            + "VALUES (1, 1, 'demo-secret-key', 'Demo Bank', 'DEMO', 'Demo', 1, 'demo-bank', @hash, '127.0.0.1', 0, 0, '', '', NOW(), 'tests', '')",
            parameters: new() { ["@hash"] = EncryptionHelper.HashPassword(AccessKey) });
        await ExecuteAsync("INSERT INTO ApplicationAccess (Id, EndPointNameId, MerchantId, AuthenticationId) VALUES (1, 1, 1, 1)");
    }

    private static async Task ExecuteAsync(string sql, bool database = true, Dictionary<string, object?>? parameters = null)
    {
        await using var connection = new MySqlConnection(database ? $"{Server};Database={Database}" : Server);
        await connection.OpenAsync();
        await using var command = new MySqlCommand(sql, connection);
        // A null parameter set becomes an empty dictionary, so plain statements need no arguments.
        foreach (var parameter in parameters ?? new())
            command.Parameters.AddWithValue(parameter.Key, parameter.Value);
        await command.ExecuteNonQueryAsync();
    }
}

/// <summary>
/// Classes marked with this collection share a single ApiFixture instance. They also run one after
/// another, not in parallel.
/// </summary>
[CollectionDefinition(nameof(ApiCollection))]
public class ApiCollection : ICollectionFixture<ApiFixture>
{
}
