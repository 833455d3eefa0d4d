/*
 * Records the outcome of initializing a payment: the transaction id, the raw JSON reply as text,
 * and its response code.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class InitializePaymentResponse
{
    [Required]
    public string TransactionId { get; set; }

    [Required]
    public string JsonResponse { get; set; }

    [Required]
    public string ResponseCode { get; set; }
}
