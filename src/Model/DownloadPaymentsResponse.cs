/*
 * Returns downloaded payments with two counters. PaymentDetails holds one payment with every field
 * nullable, so records that lack some fields still deserialize.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.Collections.Generic;

public class DownloadPaymentsResponse
{
    /// <summary>
    /// No initializer, so the list is null until assigned.
    /// </summary>
    public List<PaymentDetails> PaymentDetails { get; set; }
    /// <summary>
    /// Both counts start at 0 rather than null, though they can still be set to null explicitly.
    /// </summary>
    public long? TotalAvailableRecord { get; set; } = 0;
    public long? TotalPulledRecord { get; set; } = 0;
}

public class PaymentDetails
{
    public string? PaymentRefNumber { get; set; }
    public DateTime? PaymentDate { get; set; }
    public DateTime? NotificationDate { get; set; }
    public decimal? Amount { get; set; }
    public string? PayerName { get; set; }
    public string? PayerAddress { get; set; }
    public string? RevenueCode { get; set; }
    public string? RevenueName { get; set; }
    public string? AgencyCode { get; set; }
    public string? AgencyName { get; set; }
    public string? BankName { get; set; }
    public string? BranchName { get; set; }
    public string? PostedBy { get; set; }
    public string? PayerUtin { get; set; }
    public string? PaymentMethodName { get; set; }
    public string? ChannelOfPayment { get; set; }
}
