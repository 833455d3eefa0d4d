/*
 * Exposes the service's tables through Entity Framework Core and adds mapping rules that plain
 * conventions cannot infer. It maps a table that has no key, converts a wrapped id type to its
 * stored value, and declares a four-column composite key.
 */
using Microsoft.EntityFrameworkCore;
using RevenueDataExchange.WebApi.Entities;
using RevenueDataExchange.WebApi.Model;

namespace RevenueDataExchange.WebApi.Contexts
{
    public class AppDbContext(DbContextOptions<AppDbContext> options) : DbContext(options)
    {
        public virtual DbSet<EndPointName> EndPointNames { get; set; }
        public virtual DbSet<Merchant> Merchants { get; set; }
        public virtual DbSet<Authentication> Authentications { get; set; }
        public virtual DbSet<ApplicationAccess> ApplicationAccess { get; set; }
        public virtual DbSet<ExternalPaymentLog> ExternalPaymentLogs { get; set; }
        public virtual DbSet<ApplicationEncryptionKey> ApplicationEncryptionKeys { get; set; }
        public virtual DbSet<UserRefreshTokens> RefreshTokens { get; set; }
        public virtual DbSet<ClientCredentials> ClientCredentials { get; set; }
        public virtual DbSet<ApplicationProfiles> ApplicationProfiles { get; set; }


        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // With no key, ClientCredentials rows can be queried but are not change-tracked, so
            // they cannot be updated through this context.
            modelBuilder.Entity<ClientCredentials>().HasNoKey().ToTable(nameof(ClientCredentials));

            modelBuilder.Entity<ApplicationEncryptionKey>()
                .HasKey(e => e.Id);
            // Stores the wrapper's Value and rebuilds an ApplicationEncryptionKeyId from the
            // column when reading, which lets the wrapper serve as the key.
            modelBuilder.Entity<ApplicationEncryptionKey>()
                .Property(e => e.Id)
                .HasConversion(
                    id => id.Value,
                    value => new ApplicationEncryptionKeyId(value));

            // A row is unique only on all four ids together, so the same Id may repeat with a
            // different endpoint, merchant or authentication.
            modelBuilder.Entity<ApplicationAccess>().HasKey(
              table => new
              {
                  table.Id,
                  table.EndPointNameId,
                  table.MerchantId,
                  table.AuthenticationId
              });
        }
    }
}
