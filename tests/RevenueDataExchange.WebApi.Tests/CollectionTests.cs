/*
 * Exercises the payment, receipt, road-tax and vehicle-record endpoints end to end through the
 * shared ApiFixture. Every test stores its own data under a new Guid-based reference, because the
 * database and server are shared and a reused reference would collide with earlier rows. Most
 * calls go through the signed-in Authorized client. The receipts-details tests send header keys on
 * the anonymous Client instead. Assertions check per-item results in request order.
 */
using System.Net;
using System.Text.Json;

namespace RevenueDataExchange.WebApi.Tests;

[Collection(nameof(ApiCollection))]
public class CollectionTests(ApiFixture api)
{
    /// <summary>
    /// This stores one payment through the notification endpoint and returns its unique reference,
    /// so tests can query a payment they know exists.
    /// </summary>
    private async Task<string> NotifyAsync(decimal amount = 1000)
    {
        var reference = "PR-" + Guid.NewGuid();
        var (status, _) = await api.PostAsync("int/payment-notification", ApiFixture.Report(ApiFixture.Payment(reference, amount: amount)));
        Assert.Equal(HttpStatusCode.OK, status);
        return reference;
    }

    /// <summary>
    /// This returns each report's statusCode in array order, so tests compare whole sequences, for
    /// example "00" then "02".
    /// </summary>
    private static IEnumerable<string?> StatusCodes(JsonElement reports) => reports.GetProperty("collectionReports").EnumerateArray().Select(r => r.GetProperty("statusCode").GetString());

    [Fact]
    public async Task PaymentNotification_AnswersAStatusPerPaymentAndRefusesARepeat()
    {
        var reference = "PR-" + Guid.NewGuid();
        // The second payment has revenue code "000", so the one report mixes an accepted payment
        // with one that gets a different code.
        var report = ApiFixture.Report(ApiFixture.Payment(reference), ApiFixture.Payment("PR-" + Guid.NewGuid(), revenueCode: "000"));

        var (status, first) = await api.PostAsync("int/payment-notification", report);
        var (_, again) = await api.PostAsync("int/payment-notification", report);

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(new[] { "00", "02" }, StatusCodes(first));
        // On the repeat, the stored reference turns from "00" to "01", while the "000" payment
        // answers "02" both times.
        Assert.Equal(new[] { "01", "02" }, StatusCodes(again));

        // An anonymous object cannot drop a property, so the payment is turned into a JSON node
        // and amountPaid is removed. The test expects the whole request to be refused with 400.
        var withoutAmount = JsonSerializer.SerializeToNode(ApiFixture.Payment("PR-" + Guid.NewGuid()))!.AsObject();
        withoutAmount.Remove("amountPaid");
        Assert.Equal(HttpStatusCode.BadRequest, (await api.PostAsync("int/payment-notification", ApiFixture.Report(withoutAmount))).Status);
    }

    [Fact]
    public async Task PaymentRestrictions_AnswerPerItem()
    {
        var stored = await NotifyAsync();
        var items = new[]
        {
            new { payerId = "C1", amount = 10, revenueCode = "100080021111062", paymentRefNumber = stored },
            new { payerId = "C1", amount = 10, revenueCode = "100080021111062", paymentRefNumber = "PR-" + Guid.NewGuid() }
        };

        var (status, body) = await api.PostAsync("validate-payment-restrictions", new { merchantCode = "OYSS", collectionReportValidationCount = 2, collectionReportValidationRequests = items });

        Assert.Equal(HttpStatusCode.OK, status);
        // The already-stored reference answers "01" and the fresh one "00", in the same order as
        // the items.
        Assert.Equal(new[] { "01", "00" }, StatusCodes(body.GetProperty("data")));
    }

    [Fact]
    public async Task PaymentModification_ChangesAStoredPaymentAndRefusesAnUnknownOne()
    {
        var reference = await NotifyAsync();
        var payerName = "Renamed " + Guid.NewGuid();

        var (status, _) = await api.PostAsync("payment-modification", new { paymentRefNumber = reference, payerName });
        var (_, found) = await api.PostAsync("search-payments", new { searchParameter = payerName });
        var (unknownStatus, _) = await api.PostAsync("payment-modification", new { paymentRefNumber = "PR-unknown", payerName });

        Assert.Equal(HttpStatusCode.OK, status);
        // Searching by the new payer name finds the payment, which shows the change was saved. The
        // test reads only the first hit.
        Assert.Equal(reference, found.GetProperty("data")[0].GetProperty("paymentRefNumber").GetString());
        Assert.Equal(HttpStatusCode.NotFound, unknownStatus);
    }

    [Fact]
    public async Task PaymentsBatch_AnswersEachPaymentOnce()
    {
        var reference = await NotifyAsync();

        var (status, first) = await api.PostAsync("download-payments-batch");
        var (_, second) = await api.PostAsync("download-payments-batch");

        Assert.Equal(HttpStatusCode.OK, status);
        // Other tests' payments may also be in the batch, so the test checks membership and not
        // the whole list. The second call must no longer include this payment.
        Assert.Contains(first.GetProperty("data").EnumerateArray(), p => p.GetProperty("paymentRefNumber").GetString() == reference);
        Assert.DoesNotContain(second.GetProperty("data").EnumerateArray(), p => p.GetProperty("paymentRefNumber").GetString() == reference);
    }

    [Fact]
    public async Task SearchPayments_FindsAPaymentByItsReference()
    {
        var reference = await NotifyAsync();

        var (status, body) = await api.PostAsync("search-payments", new { searchParameter = reference });

        Assert.Equal(HttpStatusCode.OK, status);
        // Single is safe to assert because the Guid reference matches exactly one stored payment.
        Assert.Equal(reference, body.GetProperty("data").EnumerateArray().Single().GetProperty("paymentRefNumber").GetString());
    }

    [Fact]
    public async Task PaymentsRecord_AnswersThePaymentsOfTheDateRange()
    {
        var reference = await NotifyAsync();

        var (status, body) = await api.PostAsync("download-payments-record", new { startDate = "2026-12-14", endDate = "2026-12-14", partnerCode = "DEMO" });
        var (_, outside) = await api.PostAsync("download-payments-record", new { startDate = "2026-12-15", endDate = "2026-12-31", partnerCode = "DEMO" });

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains(body.GetProperty("data").GetProperty("paymentDetails").EnumerateArray(), p => p.GetProperty("paymentRefNumber").GetString() == reference);
        // Every payment built by Payment shares one payment date. A range starting the day after
        // must therefore return an empty list, not just one without this payment.
        Assert.Equal(0, outside.GetProperty("data").GetProperty("paymentDetails").GetArrayLength());
    }

    [Fact]
    public async Task ReceiptsDetails_MarksTheLinesThatMatchAStoredPayment()
    {
        var reference = await NotifyAsync(amount: 750);
        // The payment is stored at 750, so the 750 line matches and the 749 line does not. That
        // gives a valid count of 1 and flags of true then false.
        var request = new { receiptsDetailsRequest = new[] { new { paymentRefNumber = reference, paymentAmount = 750m }, new { paymentRefNumber = reference, paymentAmount = 749m } } };

        // This endpoint is reached on the unauthenticated Client, with merchant, secret and access
        // keys sent as headers.
        var (status, body) = await ApiFixture.SendAsync(api.Client, HttpMethod.Post, "int/get-receipts-details", request, Headers(ApiFixture.AccessKey));

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(1, body.GetProperty("data").GetProperty("totalValidReceiptCount").GetInt32());
        Assert.Equal(new[] { true, false }, body.GetProperty("data").GetProperty("receiptsDetails").EnumerateArray().Select(r => r.GetProperty("isValid").GetBoolean()));
    }

    [Fact]
    public async Task ReceiptsDetails_RefusesAWrongKeyOrAMissingHeader()
    {
        var request = new { receiptsDetailsRequest = new[] { new { paymentRefNumber = "PR-1", paymentAmount = 1m } } };
        var wrongSecret = Headers(ApiFixture.AccessKey);
        wrongSecret["SecretKey"] = "other-secret";
        var missing = Headers(ApiFixture.AccessKey);
        missing.Remove("MerchantCode");

        // There are three failing cases: a wrong access key, a wrong secret key, and a missing
        // MerchantCode header. Each must give 401.
        foreach (var headers in new[] { Headers("wrong-access-key"), wrongSecret, missing })
            Assert.Equal(HttpStatusCode.Unauthorized, (await ApiFixture.SendAsync(api.Client, HttpMethod.Post, "int/get-receipts-details", request, headers)).Status);
    }

    [Fact]
    public async Task RoadTax_IsStoredOnceAndNeedsAReference()
    {
        var record = new { transactionRefNo = "RT-" + Guid.NewGuid(), plateNumber = "ABC123XY", revenueCode = "100090031111001", amount = 3500 };

        Assert.Equal(HttpStatusCode.OK, (await api.PostAsync("push-road-taxes-collection", record)).Status);
        Assert.Equal(HttpStatusCode.NotFound, (await api.PostAsync("push-road-taxes-collection", record)).Status);
        // A second push with the same reference expects 404. The placeholder reference "string"
        // expects 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await api.PostAsync("push-road-taxes-collection", record with { transactionRefNo = "string" })).Status);
    }

    [Fact]
    public async Task VehicleOwnership_AnswersOneResultPerRecordAndRefusesOverAHundred()
    {
        var reference = "V-" + Guid.NewGuid();
        var records = new[] { new { referenceNo = reference, plateNumber = "ABC123XY", ownerName = "Ada Obi" }, new { referenceNo = reference, plateNumber = "ABC123XY", ownerName = "Ada Obi" } };

        var (status, body) = await api.PostAsync("create-vehicle-ownership-record", records);
        // The second identical record is expected to fail while the first succeeds. A batch of 101
        // copies exceeds the limit of one hundred and expects 400.
        var (tooMany, _) = await api.PostAsync("create-vehicle-ownership-record", Enumerable.Repeat(records[0], 101));

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(new[] { true, false }, body.GetProperty("data").EnumerateArray().Select(r => r.GetProperty("succeeded").GetBoolean()));
        Assert.Equal(HttpStatusCode.BadRequest, tooMany);
    }

    /// <summary>
    /// The merchant code and secret key match the seeded Merchant and Authentication rows, so tests
    /// vary only what they pass in or change afterwards.
    /// </summary>
    private static Dictionary<string, string> Headers(string accessKey) => new() { ["MerchantCode"] = "OYSS", ["SecretKey"] = "demo-secret-key", ["AccessKey"] = accessKey };
}
