/*
 * Asks for payments by platform code alone, which validation requires.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class DownloadPaymentRequest
{
    [Required]
    public string PlatFormCode { get; set; }
}
