/*
 * Generic abstract base giving derived entities a typed, init-only Id along with creation, update
 * and merchant-code audit fields, with CreatedAt stamped in UTC.
 */
namespace RevenueDataExchange.WebApi.Entities
{
    public abstract class Entity<TEntityId>
    {
        public TEntityId Id { get; init; }
        public required string CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public DateTime? LastUpdatedAt { get; set; } = null;
        public string? LastUpdatedBy { get; set; }
        public string? MerchantCode { get; set; }
        protected Entity() { }

        protected Entity(TEntityId id)
        {
            Id = id;
            CreatedAt = DateTime.UtcNow;
        }
    }
}
