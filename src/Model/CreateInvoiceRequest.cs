/*
 * Input for raising an invoice: header fields with totals and approval details, and a list of
 * InvoiceDetails lines, each with its own revenue code and amount.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class CreateInvoiceRequest
{
    [Required]
    public string TransactionId { get; set; }
    public string? PayerId { get; set; }

    [Required]
    public string PayerName { get; set; }
    public string? PayerEmail { get; set; }
    public string? Telephone { get; set; }

    [Required]
    public string Address { get; set; }

    /// <summary>
    /// A decimal is never null, so [Required] cannot catch a missing total; it arrives as 0.
    /// </summary>
    [Required]
    public decimal TotalAmount { get; set; }
    public decimal? Arrears { get; set; }
    public string? Narration { get; set; }

    [Required]
    public string RevenueCode { get; set; }

    [Required]
    public string Location { get; set; }

    [Required]
    public string InvoiceYear { get; set; }

    [Required]
    public string PlatformCode { get; set; }

    [Required]
    public string RaisedBy { get; set; }

    /// <summary>
    /// Because these DateTime fields are nullable, [Required] works on them: an absent RaisedOn or
    /// ApprovedOn stays null and fails validation.
    /// </summary>
    [Required]
    public DateTime? RaisedOn { get; set; }

    [Required]
    public string ApprovedBy { get; set; }

    [Required]
    public DateTime? ApprovedOn { get; set; }

    /// <summary>
    /// A bool is never null, so this [Required] always passes, and omitting the field means false.
    /// </summary>
    [Required]
    public bool UpdatePreviousInvoice { get; set; }

    /// <summary>
    /// These three members use the C# required keyword instead of [Required]. They must be set in
    /// object initializers and be present in JSON read by System.Text.Json.
    /// </summary>
    public required string AgencyPayerId { get; set; }

    public required string TaxId { get; set; }

    public required string AssessmentRef { get; set; }

    /// <summary>
    /// ItemCount is separate from invoiceDetails, so the two can disagree unless a caller compares
    /// them.
    /// </summary>
    public int ItemCount { get; set; }
    public List<InvoiceDetails> invoiceDetails { get; set; }
}

public class InvoiceDetails
{
    [Required]
    public string RevenueCode { get; set; }

    [Required]
    public decimal ItemAmount { get; set; }
    public decimal? ItemArrears { get; set; }
    public string? Narration { get; set; }
}
