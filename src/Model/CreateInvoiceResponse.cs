/*
 * Shapes the result of invoice creation. CreateInvoiceResponse lists per-item invoice numbers.
 * Root is an envelope whose lowercase JsonPropertyName keys match a JSON body holding one
 * InvoiceDetailsResponse.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public class CreateInvoiceResponse
{
    public string TransactionId { get; set; }
    public decimal? TotalAmount { get; set; }
    public string? InvoiceNo { get ; set; }
    public  List<InvoiceDetailsResponse> invoiceDetailsResponse { get; set; }
}

public class InvoiceDetailsResponse
{
    public string RevenueCode { get; set; }
    public decimal? ItemAmount { get; set; }
    public string? ItemInvoiceNo { get; set; }
}

/// <summary>
/// Data is a single InvoiceDetailsResponse, not a list.
/// </summary>
public class Root
{
    [JsonPropertyName("succeeded")]
    public bool Succeeded { get; set; }

    [JsonPropertyName("message")]
    public string Message { get; set; }

    [JsonPropertyName("errors")]
    public object Errors { get; set; }

    [JsonPropertyName("data")]
    public InvoiceDetailsResponse Data { get; set; }
}
