/*
 * Bodies that ServiceManager posts for invoice withdrawal and invoice validation; InvoiceNo is the
 * only field that model validation checks.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class WithDrawInvoiceRequest
{
    [Required]
    public string InvoiceNo { get; set; }
    public string? Reason { get; set; }
}

public class ValidateInvoiceRequest
{
    [Required]
    public string InvoiceNo { get; set; }
}
