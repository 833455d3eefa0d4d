/*
 * Body for posting a payment, with lowercase property names that serialize as written and a list
 * of metadata entries.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.Collections.Generic;

public class PostPayment
{
    public string? amount { get; set; }
    public string? transactionid { get; set; }
    public string? email { get; set; }
    public string? currency { get; set; }
    public string? callbackurl { get; set; }
    public List<PostPaymentMetadata>? metadata { get; set; }
}

public class PostPaymentMetadata
{
    /// <summary>
    /// name always returns revenue_items and has no setter, so every metadata entry carries that
    /// name and only value varies.
    /// </summary>
    public string name { get => "revenue_items"; }
    public string value { get; set; }
}
