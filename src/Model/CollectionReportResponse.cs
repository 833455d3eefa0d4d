/*
 * Status of one payment reference from a batch, as a code and a message.
 */
namespace RevenueDataExchange.WebApi.Model;

public class CollectionReportResponse
{    
    public string? PaymentRefNumber { get; set; }
    public string? StatusCode { get; set; }
    public string? StatusMessage { get; set; }
}
