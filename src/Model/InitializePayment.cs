/*
 * Defines payment initialization requests. InitializePayment covers one revenue item.
 * InitializePayments covers several, with one InitializePaymentsDetails per item in paymentDetails
 * under a shared payer, agency and transaction.
 */
namespace RevenueDataExchange.WebApi.Model;
using System.ComponentModel.DataAnnotations;

public class InitializePayment
{
    [Required]
    public string PayerName { get; set; }
    public string? Address { get; set; }
    public string? PhoneNumber { get; set; }

    /// <summary>
    /// A decimal is never null, so a missing Amount passes [Required] as 0.
    /// </summary>
    [Required]
    public decimal Amount { get; set; }

    [Required]
    public string TransactionId { get; set; }
    public string? Email { get; set; }
    /// <summary>
    /// Currency is fixed at NGN and has no setter, so callers cannot choose another currency.
    /// </summary>
    public string Currency => "NGN";

    [Required]
    public string Callbackurl { get; set; }

    [Required]
    public string PaymentCode { get; set; }

    [Required]
    public string PayerId { get; set; }

    [Required]
    public string RevenueCode { get; set; }
    public string? RevenueName { get; set; }
    public string? AgencyCode { get; set; }
    public string? AgencyName { get; set; }
}

public class InitializePayments
{
    [Required]
    public string PayerName { get; set; }
    public string? Address { get; set; }
    public string? PhoneNumber { get; set; }

    [Required]
    public decimal TotalAmount { get; set; }

    [Required]
    public string TransactionId { get; set; }
    public string? Email { get; set; }
    public string Currency => "NGN";

    [Required]
    public string Callbackurl { get; set; }

    [Required]
    public string PaymentCode { get; set; }

    [Required]
    public string PayerId { get; set; }

    /// <summary>
    /// In the multi-item form the agency is required at the top level, while revenue codes sit on
    /// each detail line.
    /// </summary>
    [Required]
    public string AgencyCode { get; set; }

    [Required]
    public string AgencyName { get; set; }

    /// <summary>
    /// The list is nullable and [Required] rejects null, but an empty list still passes.
    /// </summary>
    [Required]
    public List<InitializePaymentsDetails>? paymentDetails { get; set; }
}

public class InitializePaymentsDetails
{
    [Required]
    public string RevenueCode { get; set; }

    [Required]
    public string RevenueName { get; set; }
    public string? ItemPaymentCode { get; set; }

    /// <summary>
    /// ItemAmount is a nullable double, so a missing value fails [Required]. TotalAmount is a
    /// decimal, so checking items against it needs a conversion, e.g. (decimal)item.ItemAmount.
    /// </summary>
    [Required]
    public double? ItemAmount { get; set; }
}
