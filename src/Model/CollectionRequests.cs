namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class SearchPaymentRequest
{
    [Required]
    public string SearchParameter { get; set; }
}

/// <summary>
/// One road-tax payment; TransactionRefNo identifies it and may not repeat.
/// </summary>
public class RoadTaxesRecordCollectionsRequest
{
    [Required]
    public string TransactionRefNo { get; set; }

    [Required]
    public string PlateNumber { get; set; }
    public string? VehicleOwnerName { get; set; }

    [Required]
    public string RevenueCode { get; set; }

    [Required]
    public decimal Amount { get; set; }
    public DateTime? PaymentDate { get; set; }
}

/// <summary>
/// One vehicle ownership record; ReferenceNo identifies it and may not repeat.
/// </summary>
public class VehicleOwnershipRequest
{
    [Required]
    public string ReferenceNo { get; set; }

    [Required]
    public string PlateNumber { get; set; }
    public string? ChassisNumber { get; set; }
    public string? VehicleMake { get; set; }

    [Required]
    public string OwnerName { get; set; }
    public string? OwnerPhoneNo { get; set; }
}

/// <summary>
/// A collection report encrypted with the caller's AES key and IV (Base64 cipher text).
/// </summary>
public class NotificationRequest
{
    public string? MerchantCode { get; set; }

    [Required]
    public string EncryptedData { get; set; }
}
