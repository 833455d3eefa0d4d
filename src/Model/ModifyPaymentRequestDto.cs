/*
 * Identifies a payment by reference, with revenue code and payer name as optional fields.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class ModifyPaymentRequestDto
{
    /// <summary>
    /// ErrorMessage replaces the default validation text when the reference is missing.
    /// </summary>
    [Required(ErrorMessage = "Payment Reference Number is required.")]
    public string PaymentRefNumber { get; set; }

    public string? RevenueCode { get; set; }
    public string? PayerName { get; set; }
}
