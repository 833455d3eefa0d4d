/*
 * One payment to validate, identified by reference, with its amount and revenue code.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class PaymentRestrictionValidationRequest
{
    /// <summary>
    /// Unlike the three required members, PayerId and PaymentCode may be omitted and then stay
    /// null.
    /// </summary>
    public string PayerId { get; set; }
    public required decimal Amount { get; set; }
    public required string RevenueCode { get; set; }
    public required string PaymentRefNumber { get; set; }
    
    public string? PaymentCode { get; set; }
}
