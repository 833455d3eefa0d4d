/*
 * Wraps a Guid as a distinct key-id type; records compare by value.
 */
namespace RevenueDataExchange.WebApi.Entities;

public record ApplicationEncryptionKeyId(Guid Value)
{
    public static ApplicationEncryptionKeyId New()
    {
        return new ApplicationEncryptionKeyId(Guid.NewGuid());
    }
}
