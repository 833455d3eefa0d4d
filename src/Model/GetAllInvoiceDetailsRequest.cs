/*
 * Asks for one merchant's and platform's invoice details between two dates, all of which
 * validation requires.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class GetAllInvoiceDetailsRequest
{
    [Required]
    public string MerchantCode { get; set; }

    [Required]
    public string PlatFormCode { get; set; }

    [Required]
    public DateTime StartDate { get; set; }

    [Required]
    public DateTime EndDate { get; set; }
}
