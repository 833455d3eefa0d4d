/*
 * Models a merchant's batch of collection reports, plus fields that JSON never touches.
 * PaymentNotificationRequest pairs one report with its batch.
 */
namespace RevenueDataExchange.WebApi.Model;
using System.Collections.Generic;
using System.Text.Json.Serialization;

public class CollectionReportInput
{
    [JsonPropertyName("merchantCode")]
    public required string MerchantCode { get; set; }

    [JsonPropertyName("collectionReportCount")]
    public required int CollectionReportCount { get; set; }

    [JsonPropertyName("collectionReports")]
    public required List<CollectionReportsRequest> CollectionReports { get; set; } = new();

    /// <summary>
    /// JsonIgnore stops System.Text.Json from reading or writing this field, so the property name
    /// is not used and code must set the value after deserialization.
    /// </summary>
    [JsonIgnore]
    [JsonPropertyName("clientIpAddress")]
    public string? ClientIpAddress { get; set; }

    /// <summary>
    /// Stays ExternalProvider unless code assigns another value, since JSON cannot supply it.
    /// </summary>
    [JsonIgnore]
    [JsonPropertyName("colProviderCategory")]
    public string ColProviderCategory { get; set; } = "ExternalProvider";

    [JsonIgnore]
    [JsonPropertyName("colProviderCode")]
    public string? ColProviderCode { get; set; }
}

public class PaymentNotificationRequest
{
    public CollectionReportsRequest Request { get; set; }
    public CollectionReportInput Input { get; set; }
   
}
