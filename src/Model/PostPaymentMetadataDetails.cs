/*
 * Describes revenue item metadata. PostPaymentMetadatas lists PostPaymentMetadataDetails entries,
 * each with amount, revenue, reference and invoice fields and a nested AgencyCode object.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.Collections.Generic;

/// <summary>
/// This is an object type despite sharing its name with string AgencyCode properties elsewhere; its
/// id, ministry and timestamp fields are untyped objects.
/// </summary>
public class AgencyCode
{
    public object? id { get; set; }
    public string? display_name { get; set; }
    public string? agency_code { get; set; }
    public object? ministry_id { get; set; }
    public object? created_at { get; set; }
    public object? updated_at { get; set; }
}

public class PostPaymentMetadataDetails
{
    /// <summary>
    /// amount is a double, not a decimal as in most of the request models.
    /// </summary>
    public double? amount { get; set; }
    public AgencyCode? agency_code { get; set; }
    public string? agency_name { get; set; }
    public string? revenue_code { get; set; }
    public string? revenue_name { get; set; }
    public string? payment_reference { get; set; }
    public string? revenue_item_reference { get; set; }
    public string? invoice_no { get; set; }
}

public class PostPaymentMetadatas
{
    public List<PostPaymentMetadataDetails>? postPaymentMetadataDetails { get; set; }
}
