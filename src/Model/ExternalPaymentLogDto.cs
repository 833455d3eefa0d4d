namespace RevenueDataExchange.WebApi.Model;

public class ExternalPaymentLogDto
{
    public string SentRequest { get; set; }
    public string TransactionId { get; set; }
    public string InitializeResponse { get; set; }
    public string InitializeResponseCode { get; set; }
    public string VerifyResponseCode { get; set; }
    /// <summary>
    /// Recomputed from DateTime.UtcNow on every read, so it reflects the read time, not the
    /// creation time.
    /// </summary>
    public DateTime CreatedOn => DateTime.UtcNow;
    public string CreatedBy { get; set; }
}
