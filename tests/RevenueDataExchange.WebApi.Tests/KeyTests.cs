/*
 * Covers the secret-key endpoint and encrypted payment notifications. get-secret-key returns an
 * encrypted AES key and IV with a private key; renew=false hands back the stored key, while
 * renew=true issues a new AES key and version but keeps the private key. The notification tests
 * call get-secret-key first so the caller has a key, then post encrypted data and expect it
 * decrypted and answered, or refused with 404 when the key cannot open it.
 */
using System.Net;
using Microsoft.EntityFrameworkCore;
using RevenueDataExchange.WebApi.Contexts;
using RevenueDataExchange.WebApi.Helpers;

namespace RevenueDataExchange.WebApi.Tests;

[Collection(nameof(ApiCollection))]
public class KeyTests(ApiFixture api)
{
    [Fact]
    public async Task SecretKey_IsMadeOnceAndOpensWithTheSampleClient()
    {
        var (status, first) = await api.GetAsync("get-secret-key?renew=false");
        var (_, second) = await api.GetAsync("get-secret-key?renew=false");
        var key = first.GetProperty("data");

        Assert.Equal(HttpStatusCode.OK, status);
        // Two renew=false calls must return the same encrypted AES key, so the key is made on the
        // first request and reused afterwards.
        Assert.Equal(key.GetProperty("encryptedAesKey").GetString(), second.GetProperty("data").GetProperty("encryptedAesKey").GetString());

        // SampleEncrption reports through the console, so standard output is redirected to a
        // StringWriter and restored in finally even if the constructor throws.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            // Constructing the sample client is enough; it prints lines starting with "Plain: "
            // and "Decrypted: " that are compared below.
            _ = new SampleEncrption(key.GetProperty("encryptedAesKey").GetString()!, key.GetProperty("encryptedAesIv").GetString()!, key.GetProperty("privateKey").GetString()!);
        }
        finally
        {
            Console.SetOut(console);
        }
        var lines = output.ToString().Split(Environment.NewLine);
        // Single throws unless each label appears exactly once, and the text after both labels
        // must match, showing the returned key material decrypts what it encrypted.
        Assert.Equal(lines.Single(l => l.StartsWith("Plain: "))["Plain: ".Length..], lines.Single(l => l.StartsWith("Decrypted: "))["Decrypted: ".Length..]);
    }

    [Fact]
    public async Task SecretKey_RenewalKeepsTheRsaPairAndLeavesOnlyTheNewKeyActive()
    {
        var (_, before) = await api.GetAsync("get-secret-key?renew=false");
        var (status, renewed) = await api.GetAsync("get-secret-key?renew=true");
        // Reads the DEMO-API keys that are not revoked; after a renewal exactly one must remain,
        // and it must carry the new version.
        var active = await api.Service<AppDbContext>().ApplicationEncryptionKeys.Where(k => k.ExternalApiCode == "DEMO-API" && !k.IsRevoked).ToListAsync();

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(before.GetProperty("data").GetProperty("privateKey").GetString(), renewed.GetProperty("data").GetProperty("privateKey").GetString());
        Assert.NotEqual(before.GetProperty("data").GetProperty("encryptedAesKey").GetString(), renewed.GetProperty("data").GetProperty("encryptedAesKey").GetString());
        // Versions are compared as System.Version, so for example 1.10 ranks above 1.9, which a
        // plain string comparison would get wrong.
        Assert.True(new Version(renewed.GetProperty("data").GetProperty("version").GetString()!) > new Version(before.GetProperty("data").GetProperty("version").GetString()!));
        Assert.Equal(renewed.GetProperty("data").GetProperty("version").GetString(), Assert.Single(active).Version);
    }

    [Fact]
    public async Task EncryptedNotification_IsDecryptedWithTheCallersKeyAndForwarded()
    {
        // Makes sure the caller has a key before the sample encryptor and the notification
        // endpoint need one.
        await api.GetAsync("get-secret-key?renew=false");
        var reference = "PR-" + Guid.NewGuid();

        // The test-sample route encrypts the report on the server and returns the body to post
        // unchanged to payment-notification.
        var (sampleStatus, sample) = await api.PostAsync("payment-notification-test-sample", ApiFixture.Report(ApiFixture.Payment(reference)));
        var (status, body) = await api.PostAsync("payment-notification", sample.GetProperty("data"));

        Assert.Equal(HttpStatusCode.OK, sampleStatus);
        // The payment reference must not appear in the encrypted text, which shows the sample
        // really encrypted it.
        Assert.DoesNotContain(reference, sample.GetProperty("data").GetProperty("encryptedData").GetString());
        Assert.Equal(HttpStatusCode.OK, status);
        var result = body.GetProperty("data").GetProperty("collectionReports")[0];
        // The decrypted report must come back with the same reference and status code "00".
        Assert.Equal((reference, "00"), (result.GetProperty("paymentRefNumber").GetString(), result.GetProperty("statusCode").GetString()));
    }

    [Fact]
    public async Task EncryptedNotification_ThatTheCallersKeyCannotOpenIsNotFound()
    {
        await api.GetAsync("get-secret-key?renew=false");

        // Thirty-two zero bytes in Base64 are not data encrypted with the caller's key; the
        // endpoint must answer 404 with succeeded false.
        var (status, body) = await api.PostAsync("payment-notification", new { merchantCode = "OYSS", encryptedData = Convert.ToBase64String(new byte[32]) });

        Assert.Equal(HttpStatusCode.NotFound, status);
        Assert.False(body.GetProperty("succeeded").GetBoolean());
    }
}
