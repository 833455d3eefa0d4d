// A stand-in for the state revenue system ("the DataExchange") and its payment gateway: not the
// real system. It keeps everything in memory, answers from the reference data file beside it and
// from what it has been sent, and charges nothing.
// Start: dotnet run --project stubs/DataExchange --urls http://127.0.0.1:5080
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using RevenueDataExchange.WebApi.Dtos;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Model;
using RevenueDataExchange.WebApi.Model.Responses;

namespace DataExchange;

public class Program
{
    public static void Main(string[] args)
    {
        Build(args).Run();
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var app = builder.Build();
        var data = JsonSerializer.Deserialize<ReferenceData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "reference-data.json")),
            new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
        var store = new Store(data);

        var payers = app.MapGroup("/api/v1/PayerRegistration");
        payers.MapGet("/get-state-lists", () => Page(data.States.Select(s => new StateData { StateId = s.StateId, StateCode = s.StateCode, StateName = s.StateName })));
        payers.MapGet("/get-lga-lists", (int stateId) => Page(data.States.Where(s => s.StateId == stateId).SelectMany(s => s.Lgas)));
        payers.MapGet("/get-gender-lists", () => Page(data.Genders));
        payers.MapGet("/get-maritalStatus-lists", () => Page(data.MaritalStatuses));
        payers.MapPost("/get-payerId-corporate", (CreateCorporatePayerRequest r) => store.SavePayer("C", r.UpdatePreviousRecord, r.PayerId, r.OperationalStateId, r.OperationalLgaId,
            new PayerInfo { PayerName = r.CompanyName, ContactAddress = r.CompanyAddress, ContactPhoneNo = r.ContactPhoneNo, ContactEmail = r.ContactEmail, JTBTIN = r.JTBTIN, NIN = r.NIN }));
        payers.MapPost("/get-payerId-individual", (CreateIndividualPayerRequest r) => store.SavePayer("I", r.UpdatePreviousRecord, r.PayerId, r.StateResidenceId, r.LgaResidenceId,
            new PayerInfo { PayerName = string.Join(" ", new[] { r.FirstName, r.MiddleName, r.LastName }.Where(n => !string.IsNullOrWhiteSpace(n))), ContactAddress = r.ContactAddress, ContactPhoneNo = r.ContactPhoneNo, ContactEmail = r.ContactEmail, JTBTIN = r.JTBTIN, NIN = r.NIN }));
        payers.MapPost("/get-payerId-others", (CreateOthersPayerRequest r) => store.SavePayer("O", r.UpdatePreviousRecord, r.PayerId, r.StateResidenceId, r.LgaResidenceId,
            new PayerInfo { PayerName = r.PayerName, ContactAddress = r.ContactAddress, ContactPhoneNo = r.ContactPhoneNo, ContactEmail = r.ContactEmail, JTBTIN = r.JTBTIN, NIN = r.NIN }));
        payers.MapGet("/get-payerId-details", (string payerId) => store.GetPayer(payerId));

        var invoices = app.MapGroup("/api/v1/Invoice");
        invoices.MapPost("/getInvoiceNo", (CreateInvoiceRequest r) => store.CreateInvoice(r));
        invoices.MapGet("/getInvoiceDetails", (string transactionId) => store.GetInvoice(transactionId));
        invoices.MapPost("/withDrawInvoice", (WithDrawInvoiceRequest r) => store.WithdrawInvoice(r.InvoiceNo));
        invoices.MapPost("/validateInvoiceNo", (ValidateInvoiceRequest r) => store.ValidateInvoice(r.InvoiceNo));
        invoices.MapGet("/getAllInvoiceDetails", (DateTime startDate, DateTime endDate) => store.ListInvoices(startDate, endDate));
        invoices.MapGet("/getAllInvoiceDetail", (DateTime startDate, DateTime endDate) => store.ListInvoices(startDate, endDate));
        invoices.MapPost("/download-payment-batch", (DownloadPaymentRequest _) => store.DownloadBatch());
        invoices.MapPost("/search-payment-Record", (SearchPaymentRequest r) => store.SearchPayments(r.SearchParameter));

        var collections = app.MapGroup("/api/v1/PaymentCollections");
        collections.MapGet("/get-all-agencies-revenue", () => Page(data.Agencies.SelectMany(a => a.RevenueItems.Select(i =>
            new CollectionAgenciesRevenueData { AgencyCode = a.AgencyCode, AgencyName = a.AgencyName, RevenueCode = i.RevenueCode, RevenueName = i.RevenueName }))));
        collections.MapPost("/payment-notification", (CollectionReportInput r) => store.NotifyPayments(r));
        collections.MapPost("/validate-payment-restrictions", (CollectionValidationRequest r) => store.ValidatePayments(r));
        collections.MapPost("/modify-payment", (ModifyPaymentRequestDto r) => store.ModifyPayment(r));
        collections.MapPost("/download-payments", (DownloadPaymentsRequest r) => store.DownloadPayments(r));
        collections.MapPost("/get-receipts-details", (GetReceiptsDetailsRequest r) => store.CheckReceipts(r));
        collections.MapPost("/road-taxes-collection", (RoadTaxesRecordCollectionsRequest r) => store.SaveRoadTax(r));
        collections.MapPost("/create-vehicle-ownership", (List<VehicleOwnershipRequest> r) => store.SaveVehicleOwnerships(r));

        app.MapPost("/api/Payments/Initialize", (PostPayment r, HttpRequest http) =>
        {
            if (string.IsNullOrWhiteSpace(r.transactionid))
                return new Response<InitializePaymentsResponseData>("A transaction id is required.");

            var accessCode = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(r.transactionid)))[..16].ToLowerInvariant();
            return new Response<InitializePaymentsResponseData>(new InitializePaymentsResponseData
            {
                Id = r.transactionid,
                accessCode = accessCode,
                paymentUrl = $"{http.Scheme}://{http.Host}/pay/{accessCode}"
            }, enums.Successful) { StatusCode = "00", Message = $"Payment of {r.amount} {r.currency} initialized." };
        });

        return app;
    }

    private static object Page<T>(IEnumerable<T> rows)
    {
        var data = rows.ToList();
        return new { data, totalCount = data.Count, groupCount = -1, summary = (object?)null };
    }
}

public record ReferenceData(List<StateRow> States, List<GenderData> Genders, List<MaritalStatusData> MaritalStatuses, List<AgencyRow> Agencies);
public record StateRow(int StateId, string StateCode, string StateName, List<LgaData> Lgas);
public record AgencyRow(string AgencyCode, string AgencyName, List<RevenueRow> RevenueItems);
public record RevenueRow(string RevenueCode, string RevenueName);
