/*
 * Requests payments for a partner between two dates, with all three values as strings that must be
 * present.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class DownloadPaymentsRequest
{
    [Required]
    public required string  StartDate { get; set; }

    [Required]
    public required string EndDate { get; set; }

    [Required]
    public required string PartnerCode { get; set; }
}
