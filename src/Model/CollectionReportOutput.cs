/*
 * Returns per-payment statuses for a merchant's batch.
 */
namespace RevenueDataExchange.WebApi.Model;

public class CollectionReportOutput
{
    /// <summary>
    /// Starts the list empty so results can be added without a null check.
    /// </summary>
    public CollectionReportOutput()
    {
        CollectionReports = new List<CollectionReportResponse>();
    }      

    public string? MerchantCode { get; set; }
    public List<CollectionReportResponse>? CollectionReports { get; set; }
}
