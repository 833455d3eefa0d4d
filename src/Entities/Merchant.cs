/*
 * Maps a merchant in dbo.Merchant with a short code and name, audit fields, and the Authentication
 * clients and EndPointName endpoints that belong to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueDataExchange.WebApi.Entities
{
    [Table(nameof(Merchant), Schema = "dbo")]
    public class Merchant
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [MaxLength(10)]
        public string? MerchantCode { get; set; }

        [MaxLength(30)]
        public string? MerchantName { get; set; }

        [MaxLength(20)]
        public string? CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        [MaxLength(20)]
        public string? ModifiedBy { get; set; }

        public DateTime? ModifiedOn { get; set; }

        /// <summary>
        /// Both collections start as empty lists, so a new merchant can be given clients or
        /// endpoints without a null check.
        /// </summary>
        public List<Authentication> Authentications { get; set; } = new List<Authentication>();

        public List<EndPointName> EndPointNames { get; set; } = new List<EndPointName>();
    }
}
