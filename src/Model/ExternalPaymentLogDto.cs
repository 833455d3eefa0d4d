namespace RevenueDataExchange.WebApi.Model;

public class ExternalPaymentLogDto
{
    public string SentRequest { get; set; }
    public string TransactionId { get; set; }
    public string InitializeResponse { get; set; }
    public string InitializeResponseCode { get; set; }
    public string VerifyResponseCode { get; set; }
    /// <summary>
    /// Set once, when the log entry is created.
    /// </summary>
    public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
    public string CreatedBy { get; set; }
}
