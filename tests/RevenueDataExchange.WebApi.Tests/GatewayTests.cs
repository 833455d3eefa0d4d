/*
 * Exercises the payment-gateway endpoints through the shared ApiFixture client, then reads the
 * ExternalPaymentLogs table through the app's own AppDbContext to check what each exchange logged.
 * Each test makes a fresh GUID-based transaction id, so LogsAsync sees only the rows that test
 * wrote, even though the collection shares one database. The response test depends on call order:
 * initialize-payment must write the row first, and initialize-payment-response must then update
 * that row rather than add one.
 */
using System.Net;
using Microsoft.EntityFrameworkCore;
using RevenueDataExchange.WebApi.Contexts;

namespace RevenueDataExchange.WebApi.Tests;

[Collection(nameof(ApiCollection))]
public class GatewayTests(ApiFixture api)
{
    /// <summary>
    /// Filters the log table by transaction id; Assert.Single on the result checks that one
    /// exchange wrote exactly one row.
    /// </summary>
    private Task<List<Entities.ExternalPaymentLog>> LogsAsync(string transactionId) =>
        api.Service<AppDbContext>().ExternalPaymentLogs.Where(l => l.TransactionId == transactionId).ToListAsync();

    [Fact]
    public async Task InitializePayment_AnswersThePaymentPageAndLogsTheExchange()
    {
        // The GW- prefix plus a GUID keeps this test's log rows apart from every other test's
        // rows.
        var transactionId = "GW-" + Guid.NewGuid();
        var request = new
        {
            payerName = "Acme Ltd", amount = 2500.5m, transactionId, email = "pay@acme.example", callbackurl = "http://127.0.0.1/callback", paymentCode = "INV-1",
            payerId = "C0000001", revenueCode = "100080021111062", revenueName = "Direct assessment", agencyCode = "100080021110000", agencyName = "BIR"
        };

        var (status, body) = await api.PostAsync("int/initialize-payment", request);

        Assert.Equal(HttpStatusCode.OK, status);
        // The payment URL must end in /pay/ followed by the access code returned beside it, so
        // both come from the same initialize answer.
        Assert.EndsWith("/pay/" + body.GetProperty("data").GetProperty("accessCode").GetString(), body.GetProperty("data").GetProperty("paymentUrl").GetString());
        var log = Assert.Single(await LogsAsync(transactionId));
        // The amount is sent as the decimal 2500.5 but must appear in the logged outbound body as
        // the quoted string "2500.5", so the gateway payload carries it as text.
        Assert.Contains("\"amount\":\"2500.5\"", log.SentRequest);
        Assert.Contains("revenue_items", log.SentRequest);
        // The log row also keeps the initialize response code, which must be the success code
        // "00".
        Assert.Equal("00", log.InitializeResponseCode);
    }

    [Fact]
    public async Task InitializePayments_SendsOneMetadataEntryPerItem()
    {
        var transactionId = "GW-" + Guid.NewGuid();
        var request = new
        {
            payerName = "Acme Ltd", totalAmount = 300m, transactionId, callbackurl = "http://127.0.0.1/callback", paymentCode = "INV-2", payerId = "C0000001",
            agencyCode = "100080021110000", agencyName = "BIR",
            paymentDetails = new[] { new { revenueCode = "100080021111062", revenueName = "DA", itemAmount = 100.0 }, new { revenueCode = "100080021111063", revenueName = "PAYE", itemAmount = 200.0 } }
        };

        var (status, _) = await api.PostAsync("int/initialize-payments", request);

        Assert.Equal(HttpStatusCode.OK, status);
        var log = Assert.Single(await LogsAsync(transactionId));
        // Two paymentDetails items must become exactly two entries in the metadata array of the
        // logged outbound JSON, parsed here with Newtonsoft.
        Assert.Equal(2, Newtonsoft.Json.Linq.JObject.Parse(log.SentRequest!)["metadata"]!.Count());
    }

    [Fact]
    public async Task PaymentResponse_IsStoredOnTheTransactionsLogRowAndAnUnknownOneIsNotFound()
    {
        var transactionId = "GW-" + Guid.NewGuid();
        await api.PostAsync("int/initialize-payment", new
        {
            payerName = "Acme Ltd", amount = 10m, transactionId, callbackurl = "http://127.0.0.1/callback", paymentCode = "INV-3", payerId = "C0000001", revenueCode = "100080021111062"
        });

        // Posted after initialize-payment, so the response has an existing log row for this
        // transaction to land on.
        var (status, _) = await api.PostAsync("int/initialize-payment-response", new { transactionId, jsonResponse = "{\"status\":\"success\"}", responseCode = "00" });
        // An id that no initialize call used; the endpoint must answer 404 instead of creating a
        // row.
        var (unknown, _) = await api.PostAsync("int/initialize-payment-response", new { transactionId = "GW-unknown", jsonResponse = "{}", responseCode = "99" });

        Assert.Equal(HttpStatusCode.OK, status);
        var log = Assert.Single(await LogsAsync(transactionId));
        // The tuple checks the stored verify body and code together, and Assert.Single above shows
        // no second row was added.
        Assert.Equal(("{\"status\":\"success\"}", "00"), (log.VerifyResponse, log.VerifyResponseCode));
        Assert.Equal(HttpStatusCode.NotFound, unknown);
    }
}
