/*
 * Data-annotation mapping of an API client's credentials and settings to dbo.Authentication,
 * optionally tied to a Merchant and owning ApplicationAccess rows and refresh tokens. Required and
 * MaxLength attributes set the column rules, and string properties default to empty so a new
 * instance starts with no null strings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueDataExchange.WebApi.Entities
{
    [Table(nameof(Authentication), Schema = "dbo")]
    public class Authentication
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// MerchantId is nullable, so a client row may exist with no merchant attached.
        /// </summary>
        public int? MerchantId { get; set; }

        [MaxLength(300)]
        [Required]
        public string SecretKey { get; set; } = string.Empty;

        [MaxLength(50)]
        [Required]
        public string ClientName { get; set; } = string.Empty;

        [MaxLength(20)]
        public string PlatFormCode { get; set; } = string.Empty;

        [MaxLength(300)]
        public string PlatFormName { get; set; } = string.Empty;

        public bool IsActive { get; set; }

        [MaxLength(25)]
        [Required]
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// MaxLength with no number leaves the column length unbounded, up to the provider's
        /// maximum.
        /// </summary>
        [MaxLength]
        [Required]
        public string PasswordHash { get; set; } = string.Empty;

        [MaxLength(300)]
        public string IPAddress { get; set; } = string.Empty;

        public bool InternalTokenRequired { get; set; }

        public bool IsCallerInternal { get; set; }

        [MaxLength(20)]
        public string SwaggerUserName { get; set; } = string.Empty;

        [MaxLength]
        public string SwaggerPassword { get; set; } = string.Empty;

        public DateTime CreatedOn { get; set; }

        public DateTime? ModifiedOn { get; set; }

        [MaxLength(20)]
        public string CreatedBy { get; set; } = string.Empty;

        [MaxLength(20)]
        public string ModifiedBy { get; set; } = string.Empty;

        //navigation properties
        public virtual Merchant Merchant { get; set; }
        public virtual ICollection<ApplicationAccess> ApplicationAccesses { get; set; }

        public virtual ICollection<UserRefreshTokens> RefreshTokens { get; set; }

        /// <summary>
        /// Both collections start as empty HashSets, so callers can add access entries or tokens
        /// right away without null checks, and adding the same instance twice keeps one copy.
        /// </summary>
        public Authentication()
        {
            ApplicationAccesses = new HashSet<ApplicationAccess>();
            RefreshTokens = new HashSet<UserRefreshTokens>();
        }

    }
}
