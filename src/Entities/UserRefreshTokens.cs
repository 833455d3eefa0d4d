/*
 * Persists refresh tokens issued to an Authentication client in dbo.UserRefreshTokens, along with
 * expiry, revocation and replacement details; whether a token is still usable is computed from
 * these fields rather than stored.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueDataExchange.WebApi.Entities
{
    [Table(nameof(UserRefreshTokens), Schema = "dbo")]
    public class UserRefreshTokens
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public int Id { get; set; }

        [MaxLength]
        [Required]
        public string Token { get; set; } = string.Empty;

        [Required]
        public DateTime Expires { get; set; }

        /// <summary>
        /// Expires is compared against UtcNow, so it has to hold a UTC time, and a token whose
        /// expiry equals the current instant already counts as expired.
        /// </summary>
        public bool IsExpired => DateTime.UtcNow >= Expires;

        [Required]
        public DateTime Created { get; set; }

        [MaxLength]
        public string CreatedByIp { get; set; } = string.Empty;

        public DateTime? Revoked { get; set; }

        [MaxLength]
        public string RevokedByIp { get; set; } = string.Empty;

        [MaxLength]
        public string ReplacedByToken { get; set; } = string.Empty;

        [MaxLength]
        public string ReasonRevoked { get; set; } = string.Empty;

        public bool IsRevoked => Revoked != null;
        /// <summary>
        /// A token is active only while Revoked is null and Expires is still ahead, so a revoked
        /// token stays inactive even before its expiry passes.
        /// </summary>
        public bool IsActive => !IsRevoked && !IsExpired;

        [Required]
        public int AuthenticationId { get; set; }
        public virtual Authentication Authentication { get; set; }
    }
}
