/*
 * Describes one payment within a collection report batch. DataAnnotations mark the fields a valid
 * report must have, and defaults fill some optional ones. [Required] is checked by model
 * validation, while JsonRequired and the defaults act during System.Text.Json deserialization.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

public class CollectionReportsRequest
{
    [Required]
    public string? ProviderCode { get; set; }

    [Required]
    public string? ChannelCode { get; set; }

    [Required]
    public string? PaymentRefNumber { get; set; }

    /// <summary>
    /// A DateTime is never null, so [Required] alone passes even when the field is missing.
    /// JsonRequired makes deserialization fail instead of leaving DateTime's default value.
    /// </summary>
    [Required, JsonRequired]
    public DateTime PaymentDate { get; set; }

    /// <summary>
    /// For the same reason as PaymentDate: without JsonRequired, a missing amount would read as 0
    /// and pass validation.
    /// </summary>
    [Required, JsonRequired]
    public decimal AmountPaid { get; set; }

    [Required]
    public string? PayerName { get; set; }

    public string? PayerId { get; set; }

    public string? PayerAddress { get; set; }

    public string? TelephoneNumber { get; set; }

    [Required]
    public string? PaymentMethodCode { get; set; }

    public string? PaymentMethodName { get; set; }

    [Required]
    public string? PaymentValueStatusCode { get; set; }

    [Required]
    public string? ValueStatus { get; set; }

    public DateTime? ValueDate { get; set; }

    [Required]
    public string? ReceiptNo { get; set; }

    public DateTime? ReceiptDate { get; set; }

    [Required]
    public string? RevenueCode { get; set; }

    [Required]
    public string? RevenueName { get; set; }

    [Required]
    public string? AgencyCode { get; set; }

    [Required]
    public string? AgencyName { get; set; }

    [Required]
    public string? BankCode { get; set; }

    [Required]
    public string? BankName { get; set; }

    public string? BranchCode { get; set; }

    public string? BranchName { get; set; }

    /// <summary>
    /// The N/A defaults remain only when the JSON omits the field; an explicit null overwrites
    /// them.
    /// </summary>
    public string? DepositSlipNumber { get; set; } = "N/A";

    public string? ChequeNumber { get; set; } = "N/A";

    public string? ChequeBankName { get; set; } = "N/A";

    [Required]
    public string? PostedBy { get; set; }

    public string? TransactionReference { get; set; }

    public string? AssessmentNo { get; set; }

    public string? ReversalID { get; set; }

    public bool IsReversed { get; set; }

    /// <summary>
    /// Defaults to NGN when the field is not supplied.
    /// </summary>
    public string CurrencyCode { get; set; } = "NGN";

    public string? PaymentPeriod { get; set; }

    public string ControlNumber { get; set; } = "N/A";

    /// <summary>
    /// Read-only aliases: PayerUtin returns PayerId and Amount returns AmountPaid, so they can
    /// never differ from those fields.
    /// </summary>
    public string? PayerUtin => PayerId;

    public decimal Amount => AmountPaid;
}
