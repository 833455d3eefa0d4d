// In-memory state of the DataExchange stand-in: payers, invoices, payments, road taxes and
// vehicle ownership records, each computed from what callers send. One lock guards it all.
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Model;
using RevenueDataExchange.WebApi.Model.Responses;

namespace DataExchange;

public class Store(ReferenceData data)
{
    private const string Accepted = "00", DuplicateReference = "01", UnknownRevenueCode = "02";

    private readonly object _gate = new();
    private readonly Dictionary<string, PayerInfo> _payers = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Invoice> _invoices = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Payment> _payments = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, RoadTaxesRecordCollectionsRequest> _roadTaxes = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, VehicleOwnershipRequest> _vehicles = new(StringComparer.OrdinalIgnoreCase);
    private int _sequence;

    private sealed class Invoice
    {
        public required CreateInvoiceRequest Request { get; set; }
        public required CreateInvoiceResponse Response { get; set; }
        public decimal AmountPaid { get; set; }
        public bool Withdrawn { get; set; }
    }

    private sealed class Payment
    {
        public required CollectionReportsRequest Report { get; init; }
        public DateTime NotificationDate { get; init; }
        public bool Downloaded { get; set; }
    }

    private RevenueRow? Revenue(string? code) => data.Agencies.SelectMany(a => a.RevenueItems).FirstOrDefault(i => i.RevenueCode == code);

    private AgencyRow? AgencyOf(string? code) => data.Agencies.FirstOrDefault(a => a.RevenueItems.Any(i => i.RevenueCode == code));

    public Response<string> SavePayer(string prefix, bool updatePrevious, string? payerId, int stateId, int lgaId, PayerInfo payer)
    {
        var state = data.States.FirstOrDefault(s => s.StateId == stateId);
        if (state is null)
            return new Response<string>($"Unknown state id {stateId}.");
        if (state.Lgas.All(l => l.LgaId != lgaId))
            return new Response<string>($"LGA id {lgaId} is not in state {state.StateName}.");

        lock (_gate)
        {
            if (updatePrevious && (payerId is null || !_payers.ContainsKey(payerId)))
                return new Response<string>($"Payer [{payerId}] was not found to update.");

            payer.PayerId = updatePrevious ? payerId : $"{prefix}{++_sequence:D7}";
            payer.PayerType = prefix switch { "C" => "Corporate", "I" => "Individual", _ => "Others" };
            payer.StateId = stateId;
            payer.LgaId = lgaId;
            _payers[payer.PayerId!] = payer;
            return new Response<string>(enums.Successful, payer.PayerId!) { Message = updatePrevious ? "Payer updated." : "Payer created." };
        }
    }

    public Response<PayerInfo> GetPayer(string payerId)
    {
        lock (_gate)
            return _payers.TryGetValue(payerId, out var payer)
                ? new Response<PayerInfo>(payer, enums.Successful)
                : new Response<PayerInfo>($"Payer [{payerId}] was not found.");
    }

    public Response<CreateInvoiceResponse> CreateInvoice(CreateInvoiceRequest request)
    {
        var lines = request.invoiceDetails is { Count: > 0 } details
            ? details
            : new List<InvoiceDetails> { new() { RevenueCode = request.RevenueCode, ItemAmount = request.TotalAmount } };
        var unknown = lines.Select(l => l.RevenueCode).Append(request.RevenueCode).FirstOrDefault(code => Revenue(code) is null);
        if (unknown is not null)
            return new Response<CreateInvoiceResponse>($"Unknown revenue code [{unknown}].");

        lock (_gate)
        {
            var previous = _invoices.Values.FirstOrDefault(i => i.Request.TransactionId == request.TransactionId);
            if (previous is not null && !request.UpdatePreviousInvoice)
                return new Response<CreateInvoiceResponse>($"Transaction id [{request.TransactionId}] already has invoice {previous.Response.InvoiceNo}.");

            var invoiceNo = previous?.Response.InvoiceNo ?? $"INV{DateTime.UtcNow:yyyyMMdd}{++_sequence:D6}";
            var response = new CreateInvoiceResponse
            {
                TransactionId = request.TransactionId,
                InvoiceNo = invoiceNo,
                TotalAmount = lines.Sum(l => l.ItemAmount + (l.ItemArrears ?? 0)),
                invoiceDetailsResponse = lines.Select((l, index) => new InvoiceDetailsResponse
                {
                    RevenueCode = l.RevenueCode,
                    ItemAmount = l.ItemAmount + (l.ItemArrears ?? 0),
                    ItemInvoiceNo = $"{invoiceNo}-{index + 1}"
                }).ToList()
            };
            _invoices[invoiceNo] = new Invoice { Request = request, Response = response, AmountPaid = previous?.AmountPaid ?? 0 };
            return new Response<CreateInvoiceResponse>(response, enums.Successful) { Message = "Invoice created." };
        }
    }

    public Response<CreateInvoiceResponse> GetInvoice(string transactionId)
    {
        lock (_gate)
        {
            var invoice = _invoices.Values.FirstOrDefault(i => i.Request.TransactionId == transactionId);
            return invoice is null
                ? new Response<CreateInvoiceResponse>($"No invoice for transaction id [{transactionId}].")
                : new Response<CreateInvoiceResponse>(invoice.Response, enums.Successful);
        }
    }

    public Response<string> WithdrawInvoice(string invoiceNo)
    {
        lock (_gate)
        {
            if (!_invoices.TryGetValue(invoiceNo, out var invoice) || invoice.Withdrawn)
                return new Response<string>($"Invoice [{invoiceNo}] was not found.");
            if (invoice.AmountPaid > 0)
                return new Response<string>($"Invoice [{invoiceNo}] has payments and cannot be withdrawn.");

            invoice.Withdrawn = true;
            return new Response<string>(enums.Successful, invoiceNo) { Message = "Invoice withdrawn." };
        }
    }

    public Response<ValidateInvoiceResponse> ValidateInvoice(string invoiceNo)
    {
        lock (_gate)
        {
            if (!_invoices.TryGetValue(invoiceNo, out var invoice) || invoice.Withdrawn)
                return new Response<ValidateInvoiceResponse>($"Invoice [{invoiceNo}] was not found or was withdrawn.");

            var amount = invoice.Response.TotalAmount ?? 0;
            return new Response<ValidateInvoiceResponse>(new ValidateInvoiceResponse
            {
                InvoiceNo = invoiceNo,
                TransactionId = invoice.Request.TransactionId,
                PayerName = invoice.Request.PayerName,
                Amount = amount,
                AmountPaid = invoice.AmountPaid,
                Balance = amount - invoice.AmountPaid,
                Status = invoice.AmountPaid >= amount ? "Paid" : invoice.AmountPaid > 0 ? "Part paid" : "Unpaid"
            }, enums.Successful);
        }
    }

    public AssessmentsListDto ListInvoices(DateTime startDate, DateTime endDate)
    {
        lock (_gate)
        {
            var rows = _invoices.Values
                .Where(i => i.Request.RaisedOn?.Date >= startDate.Date && i.Request.RaisedOn?.Date <= endDate.Date)
                .Select(i => new AssessmentsListData
                {
                    AssessmentRefNo = i.Request.AssessmentRef,
                    PaymentCode = i.Response.InvoiceNo!,
                    TransactionId = i.Request.TransactionId,
                    PayerName = i.Request.PayerName,
                    Telephone = i.Request.Telephone!,
                    Address = i.Request.Address,
                    AssessmentAmount = i.Response.TotalAmount!,
                    TotalAmount = $"{i.Response.TotalAmount}",
                    AmountPaid = $"{i.AmountPaid}",
                    AssessmentBalance = $"{i.Response.TotalAmount - i.AmountPaid}",
                    RevenueCode = i.Request.RevenueCode,
                    RevenueName = Revenue(i.Request.RevenueCode)?.RevenueName!,
                    AgencyCode = AgencyOf(i.Request.RevenueCode)?.AgencyCode!,
                    AgencyName = AgencyOf(i.Request.RevenueCode)?.AgencyName!,
                    DateCreated = i.Request.RaisedOn!.Value,
                    TaxYear = i.Request.InvoiceYear,
                    Status = i.Withdrawn ? "Withdrawn" : i.AmountPaid > 0 ? "Paid" : "Unpaid"
                }).ToList();

            return new AssessmentsListDto { Succeeded = true, Message = $"{rows.Count} invoice(s) found.", Data = rows };
        }
    }

    public Response<CollectionReportOutput> NotifyPayments(CollectionReportInput input)
    {
        var output = new CollectionReportOutput { MerchantCode = input.MerchantCode };
        lock (_gate)
        {
            foreach (var report in input.CollectionReports)
            {
                var (code, message) = Check(report.PaymentRefNumber, report.RevenueCode);
                if (code == Accepted)
                {
                    _payments[report.PaymentRefNumber!] = new Payment { Report = report, NotificationDate = DateTime.UtcNow };
                    if (report.AssessmentNo is not null && _invoices.TryGetValue(report.AssessmentNo, out var invoice))
                        invoice.AmountPaid += report.AmountPaid;
                }
                output.CollectionReports!.Add(new CollectionReportResponse { PaymentRefNumber = report.PaymentRefNumber, StatusCode = code, StatusMessage = message });
            }
        }
        return new Response<CollectionReportOutput>(output, enums.Successful) { Message = "Transaction received. Kindly review status details." };
    }

    public Response<CollectionReportOutput> ValidatePayments(CollectionValidationRequest request)
    {
        var output = new CollectionReportOutput { MerchantCode = request.MerchantCode };
        lock (_gate)
            foreach (var item in request.CollectionReportValidationRequests)
            {
                var (code, message) = Check(item.PaymentRefNumber, item.RevenueCode);
                output.CollectionReports!.Add(new CollectionReportResponse { PaymentRefNumber = item.PaymentRefNumber, StatusCode = code, StatusMessage = message });
            }
        return new Response<CollectionReportOutput>(output, enums.Successful);
    }

    private (string Code, string Message) Check(string? paymentRefNumber, string? revenueCode)
    {
        if (paymentRefNumber is null || _payments.ContainsKey(paymentRefNumber))
            return (DuplicateReference, $"Duplicate payment reference [{paymentRefNumber}].");
        if (Revenue(revenueCode) is null)
            return (UnknownRevenueCode, $"Unknown revenue code [{revenueCode}].");
        return (Accepted, "Accepted.");
    }

    public Response<string> ModifyPayment(ModifyPaymentRequestDto request)
    {
        lock (_gate)
        {
            if (!_payments.TryGetValue(request.PaymentRefNumber, out var payment))
                return new Response<string>($"Payment [{request.PaymentRefNumber}] was not found.");
            if (request.RevenueCode is not null)
            {
                var revenue = Revenue(request.RevenueCode);
                if (revenue is null)
                    return new Response<string>($"Unknown revenue code [{request.RevenueCode}].");
                payment.Report.RevenueCode = revenue.RevenueCode;
                payment.Report.RevenueName = revenue.RevenueName;
            }
            payment.Report.PayerName = request.PayerName ?? payment.Report.PayerName;
            return new Response<string>(enums.Successful, request.PaymentRefNumber) { Message = "Payment modified." };
        }
    }

    public Response<DownloadPaymentsResponse> DownloadPayments(DownloadPaymentsRequest request)
    {
        if (!DateTime.TryParse(request.StartDate, out var start) || !DateTime.TryParse(request.EndDate, out var end))
            return new Response<DownloadPaymentsResponse>("Start and end dates must be dates.");

        lock (_gate)
        {
            var rows = _payments.Values.Where(p => p.Report.PaymentDate.Date >= start.Date && p.Report.PaymentDate.Date <= end.Date)
                .Select(p => new PaymentDetails
                {
                    PaymentRefNumber = p.Report.PaymentRefNumber, PaymentDate = p.Report.PaymentDate, NotificationDate = p.NotificationDate,
                    Amount = p.Report.AmountPaid, PayerName = p.Report.PayerName, PayerAddress = p.Report.PayerAddress,
                    RevenueCode = p.Report.RevenueCode, RevenueName = p.Report.RevenueName, AgencyCode = p.Report.AgencyCode,
                    AgencyName = p.Report.AgencyName, BankName = p.Report.BankName, BranchName = p.Report.BranchName,
                    PostedBy = p.Report.PostedBy, PayerUtin = p.Report.PayerId, PaymentMethodName = p.Report.PaymentMethodName,
                    ChannelOfPayment = p.Report.ChannelCode
                }).ToList();
            return new Response<DownloadPaymentsResponse>(new DownloadPaymentsResponse
            {
                PaymentDetails = rows, TotalAvailableRecord = _payments.Count, TotalPulledRecord = rows.Count
            }, enums.Successful);
        }
    }

    public Response<List<PaymentSearchResultDto>> DownloadBatch()
    {
        lock (_gate)
        {
            var batch = _payments.Values.Where(p => !p.Downloaded).ToList();
            batch.ForEach(p => p.Downloaded = true);
            return new Response<List<PaymentSearchResultDto>>(batch.Select(p => ToResult(p.Report)).ToList(), enums.Successful) { Message = $"{batch.Count} payment(s) downloaded." };
        }
    }

    public Response<List<PaymentSearchResultDto>> SearchPayments(string text)
    {
        lock (_gate)
        {
            var found = _payments.Values.Select(p => p.Report)
                .Where(r => new[] { r.PaymentRefNumber, r.ReceiptNo, r.PayerId, r.PayerName }.Any(v => v?.Contains(text, StringComparison.OrdinalIgnoreCase) == true))
                .Select(ToResult).ToList();
            return new Response<List<PaymentSearchResultDto>>(found, enums.Successful) { Message = $"{found.Count} payment(s) found." };
        }
    }

    private static PaymentSearchResultDto ToResult(CollectionReportsRequest r) => new()
    {
        PaymentRefNumber = r.PaymentRefNumber!, PaymentDate = r.PaymentDate, Amount = r.AmountPaid, AmountPaid = r.AmountPaid, TotalAmount = r.AmountPaid,
        PayerName = r.PayerName!, PayerID = r.PayerId!, PayerAddress = r.PayerAddress!, ReceiptNo = r.ReceiptNo!, ReceiptDate = r.ReceiptDate ?? r.PaymentDate,
        RevenueCode = r.RevenueCode!, RevenueName = r.RevenueName!, AgencyCode = r.AgencyCode!, AgencyName = r.AgencyName!, BankName = r.BankName!,
        PaymentMethodCode = r.PaymentMethodCode!, ValueStatus = r.ValueStatus!, ValueDate = r.ValueDate ?? r.PaymentDate, AssessmentNo = r.AssessmentNo!,
        IsReversed = r.IsReversed, PostedBy = r.PostedBy!
    };

    public Response<GetReceiptsDetailsResponse> CheckReceipts(GetReceiptsDetailsRequest request)
    {
        lock (_gate)
        {
            var details = (request.receiptsDetailsRequest ?? new List<ReceiptsDetailsRequest>()).Select(line =>
            {
                _payments.TryGetValue(line.PaymentRefNumber, out var payment);
                var r = payment?.Report;
                var valid = r is not null && r.AmountPaid == line.PaymentAmount;
                return new ReceiptsDetails
                {
                    PaymentRefNumber = line.PaymentRefNumber, Amount = line.PaymentAmount, IsValid = valid,
                    Message = valid ? "Valid receipt." : r is null ? "No payment with this reference." : "The amount does not match the payment.",
                    PayerName = r?.PayerName, PayerAddress = r?.PayerAddress, PaymentDate = r?.PaymentDate, ReceiptNo = r?.ReceiptNo,
                    BankName = r?.BankName, BranchName = r?.BranchName, PaymentMethodName = r?.PaymentMethodName, ChannelCode = r?.ChannelCode,
                    AgencyCode = r?.AgencyCode, AgencyName = r?.AgencyName, RevenueCode = r?.RevenueCode, RevenueName = r?.RevenueName
                };
            }).ToList();

            return new Response<GetReceiptsDetailsResponse>(new GetReceiptsDetailsResponse
            {
                receiptsDetails = details,
                TotalReceiptSentCount = details.Count,
                TotalValidReceiptCount = details.Count(d => d.IsValid),
                TotalValidAmount = details.Where(d => d.IsValid).Sum(d => d.Amount ?? 0)
            }, enums.Successful);
        }
    }

    public Response<string> SaveRoadTax(RoadTaxesRecordCollectionsRequest request)
    {
        lock (_gate)
        {
            if (!_roadTaxes.TryAdd(request.TransactionRefNo, request))
                return new Response<string>($"Road tax [{request.TransactionRefNo}] was already pushed.");
            return new Response<string>(enums.Successful, request.TransactionRefNo) { Message = "Road tax record stored." };
        }
    }

    public Response<List<CreateVehicleOwnershipResponse>> SaveVehicleOwnerships(List<VehicleOwnershipRequest> records)
    {
        lock (_gate)
        {
            var results = records.Select(record => _vehicles.TryAdd(record.ReferenceNo, record)
                ? new CreateVehicleOwnershipResponse { ReferenceNo = record.ReferenceNo, Succeeded = true, Message = $"Ownership of {record.PlateNumber} recorded for {record.OwnerName}." }
                : new CreateVehicleOwnershipResponse { ReferenceNo = record.ReferenceNo, Succeeded = false, Message = $"Record [{record.ReferenceNo}] already exists." }).ToList();
            return new Response<List<CreateVehicleOwnershipResponse>>(results, enums.Successful);
        }
    }
}
