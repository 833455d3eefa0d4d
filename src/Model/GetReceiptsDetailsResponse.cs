/*
 * Reports receipt lookups: totals over the batch, plus one ReceiptsDetails row per reference that
 * carries its own IsValid flag and Message.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.Collections.Generic;

public class GetReceiptsDetailsResponse
{
    public int? TotalReceiptSentCount { get; set; }
    /// <summary>
    /// Only this counter defaults to 0; TotalReceiptSentCount and TotalValidAmount stay null until
    /// set.
    /// </summary>
    public int? TotalValidReceiptCount { get; set; } = 0;
    public decimal? TotalValidAmount { get; set; }
    public List<ReceiptsDetails> receiptsDetails { get; set; }
}

public class ReceiptsDetails
{
    public string? PayerName { get; set; }
    public string? PayerAddress { get; set; }
    public decimal? Amount { get; set; }
    public DateTime? PaymentDate { get; set; }
    public string? PaymentRefNumber { get; set; }
    public string? ReceiptNo { get; set; }
    public string? BankName { get; set; }
    public string? BranchName { get; set; }
    public string? PaymentMethodName { get; set; }
    public string? ChannelCode { get; set; }
    public string? AgencyCode { get; set; }
    public string? AgencyName { get; set; }
    public string? RevenueCode { get; set; }
    public string? RevenueName { get; set; }
    public string? Message { get; set; }
    /// <summary>
    /// IsValid defaults to false, so a row that is never marked reads as invalid.
    /// </summary>
    public bool IsValid { get; set; }
}
