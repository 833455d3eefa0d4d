namespace RevenueDataExchange.WebApi.Model.Responses;

public class PayerInfo
{
    public string? PayerId { get; set; }
    public string? PayerType { get; set; }
    public string? PayerName { get; set; }
    public string? ContactAddress { get; set; }
    public string? ContactPhoneNo { get; set; }
    public string? ContactEmail { get; set; }
    public int StateId { get; set; }
    public int LgaId { get; set; }
    public string? JTBTIN { get; set; }
    public string? NIN { get; set; }
}

public class ValidateInvoiceResponse
{
    public string? InvoiceNo { get; set; }
    public string? TransactionId { get; set; }
    public string? PayerName { get; set; }
    public decimal? Amount { get; set; }
    public decimal? AmountPaid { get; set; }
    public decimal? Balance { get; set; }
    public string? Status { get; set; }
}

public class CreateVehicleOwnershipResponse
{
    public string? ReferenceNo { get; set; }
    public bool Succeeded { get; set; }
    public string? Message { get; set; }
}

public class TransactionResponse
{
    public string? TransactionId { get; set; }
    public string? PaymentUrl { get; set; }
    public string? AccessCode { get; set; }
}

public class MessageClass
{
    public string? Message { get; set; }
}

/// <summary>
/// The caller's platform code, or the reason it could not be read.
/// </summary>
public class UserPlatformResult
{
    public bool Succeeded { get; set; }
    public string? Message { get; set; }
    public string? PlatformCode { get; set; }
}

/// <summary>
/// The caller's active key: the AES key and IV wrapped with its RSA public key, and the RSA
/// private key that opens them.
/// </summary>
public class ApplicationEncryptionKeyResponse
{
    public string? EncryptedAesKey { get; set; }
    public string? EncryptedAesIv { get; set; }
    public string? PrivateKey { get; set; }
    public string? Version { get; set; }
    public DateTime? ExpiresAt { get; set; }
}
