/*
 * Sends a list of payment references, with amounts, whose receipts are wanted.
 */
namespace RevenueDataExchange.WebApi.Model;

using Microsoft.AspNetCore.SignalR;
using System.ComponentModel.DataAnnotations;

public class GetReceiptsDetailsRequest
{
    public List<ReceiptsDetailsRequest> receiptsDetailsRequest { get; set; }
}
public class ReceiptsDetailsRequest
{
    [Required]
    public string PaymentRefNumber { get; set;}

    /// <summary>
    /// PaymentAmount is nullable, so a missing amount stays null and fails [Required].
    /// </summary>
    [Required]
    public decimal? PaymentAmount { get; set; }
}
