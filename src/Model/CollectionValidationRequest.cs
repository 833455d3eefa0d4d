/*
 * Carries a merchant's batch of payment validation items, each a
 * PaymentRestrictionValidationRequest, plus two fields that only code sets.
 */
namespace RevenueDataExchange.WebApi.Model;
using System.Text.Json.Serialization;

public class CollectionValidationRequest
{
    /// <summary>
    /// The constructor starts the list empty, but because the property is required, an object
    /// initializer must still assign it.
    /// </summary>
    public CollectionValidationRequest()
    {
        CollectionReportValidationRequests = new List<PaymentRestrictionValidationRequest>();
    }

    [JsonPropertyName("merchantCode")]
    public required string MerchantCode { get; set; }

    [JsonPropertyName("collectionReportValidationCount")]
    public required int CollectionReportValidationCount { get; set; }

    [JsonPropertyName("collectionReportValidationRequests")]
    public required List<PaymentRestrictionValidationRequest> CollectionReportValidationRequests { get; set; }

    /// <summary>
    /// Both fields are JsonIgnore, so deserialization leaves them null until code sets them.
    /// </summary>
    [JsonIgnore]
    [JsonPropertyName("clientIpAddress")]
    public string? ClientIpAddress { get; set; }

    [JsonPropertyName("colProviderCode")]
    [JsonIgnore]
    public string? ColProviderCode { get; set; }
}
