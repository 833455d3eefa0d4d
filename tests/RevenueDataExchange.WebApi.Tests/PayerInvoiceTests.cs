/*
 * Tests payer registration and the invoice lifecycle through the HTTP routes. The get-payerId-*
 * routes assign a payer id, get-invoiceNo numbers an invoice, and the details, validate, withdraw
 * and listing routes read it back or change it. Invoice builds the request body with optional
 * platform and revenue codes, so the refusal tests can swap in a bad one. CreateInvoiceAsync posts
 * that body and asserts success before returning the number. GUID-based transaction ids let the
 * details and listing lookups pick out one test's invoice among the others in the shared database.
 */
using System.Net;
using RevenueDataExchange.WebApi.Interface;

namespace RevenueDataExchange.WebApi.Tests;

[Collection(nameof(ApiCollection))]
public class PayerInvoiceTests(ApiFixture api)
{
    /// <summary>
    /// Totals 5000 from items of 3000 and 2000, and itemCount matches the two items; the first item
    /// uses the given revenue code and the second a fixed one, so a bad code reaches the header and
    /// first item only.
    /// </summary>
    private static object Invoice(string transactionId, string platformCode = "DEMO", string revenueCode = "100080021111062") => new
    {
        transactionId, payerId = "C0000001", payerName = "Acme Ltd", address = "1 Road", totalAmount = 5000, revenueCode, location = "Ibadan",
        invoiceYear = "2026", platformCode, raisedBy = "clerk", raisedOn = "2026-12-14T10:00:00", approvedBy = "lead", approvedOn = "2026-12-14T11:00:00",
        updatePreviousInvoice = false, agencyPayerId = "AP1", taxId = "T1", assessmentRef = "AR1", itemCount = 2,
        invoiceDetails = new[] { new { revenueCode, itemAmount = 3000 }, new { revenueCode = "100080021111063", itemAmount = 2000 } }
    };

    /// <summary>
    /// Asserts OK inside the helper, so a failed create stops the calling test here instead of
    /// failing later on a null invoice number.
    /// </summary>
    private async Task<string> CreateInvoiceAsync(string transactionId)
    {
        var (status, body) = await api.PostAsync("get-invoiceNo", Invoice(transactionId));
        Assert.Equal(HttpStatusCode.OK, status);
        return body.GetProperty("data").GetProperty("invoiceNo").GetString()!;
    }

    [Theory]
    [InlineData("get-payerId-corporate", "C")]
    [InlineData("get-payerId-individual", "I")]
    [InlineData("get-payerId-others", "O")]
    public async Task PayerId_IsAssignedAndItsDetailsAnswered(string path, string prefix)
    {
        // One body holds company, individual and contact fields together, so the same request
        // serves all three payer routes.
        var request = new
        {
            companyName = "Acme Ltd", companyAddress = "1 Road", cacRegNumber = "RC1", operationalStateId = 1, operationalLgaId = 101,
            firstName = "Ada", lastName = "Obi", payerName = "Acme Ltd", contactAddress = "1 Road", stateResidenceId = 1, lgaResidenceId = 101,
            contactName = "Ada", contactPhoneNo = "5550100", contactEmail = "ada@acme.example", designation = "CFO", jtbtin = "J1", nin = "N1", platFormCode = "DEMO"
        };

        var (status, body) = await api.PostAsync(path, request);
        // The new payer id comes back as the bare data string.
        var payerId = body.GetProperty("data").GetString()!;
        var (detailStatus, details) = await api.GetAsync($"get-payerId-details?payerId={payerId}");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.StartsWith(prefix, payerId);
        Assert.Equal(HttpStatusCode.OK, detailStatus);
        // The details are looked up by the new id and must echo the contact address that was sent.
        Assert.Equal("1 Road", details.GetProperty("data").GetProperty("contactAddress").GetString());
    }

    [Fact]
    public async Task PayerDetails_OfAnUnknownIdIsNotFound()
    {
        // This id uses a prefix none of the payer routes assigns; the 404 message must name it.
        var (status, body) = await api.GetAsync("get-payerId-details?payerId=Z9999999");

        Assert.Equal(HttpStatusCode.NotFound, status);
        Assert.Contains("Z9999999", body.GetProperty("message").GetString());
    }

    [Fact]
    public async Task Invoice_IsNumberedAndItsDetailsAnswered()
    {
        var transactionId = "TX-" + Guid.NewGuid();
        var invoiceNo = await CreateInvoiceAsync(transactionId);

        var (status, body) = await api.GetAsync($"get-invoice-details?transactionId={transactionId}");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(invoiceNo, body.GetProperty("data").GetProperty("invoiceNo").GetString());
        // totalAmount is read as a decimal, and 3000 + 2000 gives the expected 5000.
        Assert.Equal(5000m, body.GetProperty("data").GetProperty("totalAmount").GetDecimal());
        // Items are numbered from the invoice number plus a suffix by position, so the second
        // item, at index 1, becomes invoiceNo + "-2".
        Assert.Equal(invoiceNo + "-2", body.GetProperty("data").GetProperty("invoiceDetailsResponse")[1].GetProperty("itemInvoiceNo").GetString());
    }

    [Fact]
    public async Task Invoice_WithAnotherPlatformCodeIsRefused()
    {
        // A platform code other than DEMO, which the other tests use, is refused with this exact
        // message.
        var (status, body) = await api.PostAsync("get-invoiceNo", Invoice("TX-" + Guid.NewGuid(), platformCode: "OTHER"));

        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Equal("Invalid platform code", body.GetProperty("message").GetString());
    }

    [Fact]
    public async Task Invoice_WithAnUnknownRevenueCodeIsRefused()
    {
        // Revenue code "000" is not a known revenue, so the message must contain this phrase.
        var (status, body) = await api.PostAsync("get-invoiceNo", Invoice("TX-" + Guid.NewGuid(), revenueCode: "000"));

        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Contains("Unknown revenue code", body.GetProperty("message").GetString());
    }

    [Fact]
    public async Task Invoice_ValidatesUntilWithdrawn()
    {
        var invoiceNo = await CreateInvoiceAsync("TX-" + Guid.NewGuid());

        // Order matters: validate first answers the full 5000 as the balance, withdraw then
        // succeeds, and validating the same number again must give 404.
        var (validStatus, valid) = await api.PostAsync("validate-invoiceNo", new { invoiceNo });
        var (withdrawStatus, _) = await api.PostAsync("withdraw-invoice", new { invoiceNo });
        var (withdrawnStatus, _) = await api.PostAsync("validate-invoiceNo", new { invoiceNo });

        Assert.Equal(HttpStatusCode.OK, validStatus);
        Assert.Equal(5000m, valid.GetProperty("data").GetProperty("balance").GetDecimal());
        Assert.Equal(HttpStatusCode.OK, withdrawStatus);
        Assert.Equal(HttpStatusCode.NotFound, withdrawnStatus);
    }

    [Fact]
    public async Task AllInvoiceDetails_ListsTheInvoicesOfTheDateRangeThroughBothOverloads()
    {
        var transactionId = "TX-" + Guid.NewGuid();
        await CreateInvoiceAsync(transactionId);

        // The first range covers the raisedOn day in the Invoice body and must include this
        // invoice; the second range ends before that day and must answer no rows.
        var (status, body) = await api.PostAsync("get-all-invoice-details", new { merchantCode = "OYSS", platFormCode = "DEMO", startDate = "2026-12-14", endDate = "2026-12-14" });
        var (_, outside) = await api.PostAsync("get-all-invoice-details", new { merchantCode = "OYSS", platFormCode = "DEMO", startDate = "2026-11-01", endDate = "2026-11-30" });
        // The service overload takes the same fields plus a caller address and nests the rows one
        // level deeper, hence Data![0].Data below.
        var overload = await api.Service<IServiceManager>().GetAllInvoiceDetailsAsync("OYSS", "DEMO", "2026-12-14", "2026-12-14", "127.0.0.1");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains(body.GetProperty("data").EnumerateArray(), row => row.GetProperty("transactionId").GetString() == transactionId);
        Assert.Equal(0, outside.GetProperty("data").GetArrayLength());
        Assert.True(overload.Succeeded);
        Assert.Contains(overload.Data![0].Data, row => row.TransactionId == transactionId);
    }
}
