/*
 * Payment initialization data read with Newtonsoft.Json.
 */
namespace RevenueDataExchange.WebApi.Model;

using Newtonsoft.Json;

public class InitializePaymentsResponseData
{
    /// <summary>
    /// Maps the JSON key $id; this attribute applies only to Newtonsoft.Json.
    /// </summary>
    [JsonProperty("$id")]
    public string? Id { get; set; }
    public string? paymentUrl { get; set; }
    public string? accessCode { get; set; }
}
