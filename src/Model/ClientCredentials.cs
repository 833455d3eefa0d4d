/*
 * Holds the configuration record for one calling platform: its codes, endpoint, login details and
 * API keys. Each string starts as null and both flags start as false.
 */
namespace RevenueDataExchange.WebApi.Model;

public class ClientCredentials   
{
    public string? SecretKey { get; set; } = null;
    public string? PlatFormCode { get; set; } = null;
    public string? PlatFormName { get; set; } = null;
    public string? InternalCommunicationToken { get; set; } = null;
    public string? MerchantCode { get; set; } = null;
    public string? IPAddress { get; set; } = null;
    public string? MethodName { get; set; } = null;
    public string? ServiceUrl { get; set; } = null;
    public string? UserName { get; set; } = null;
    public string? Password { get; set; } = null;
    public string? EmailAddress { get; set; } = null;
    /// <summary>
    /// Both flags default to false, so a record that omits them reads as inactive and as not
    /// needing an internal token.
    /// </summary>
    public bool IsActive { get; set; }
    public bool InternalTokenRequired { get; set; }
    public string? ExternalApiName { get; set; } = null;
    public string? ExternalApiCode { get; set; } = null;
    public string? ExternalApiPublicKey { get; set; } = null;
}
