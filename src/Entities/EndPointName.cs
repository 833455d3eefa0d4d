/*
 * Maps one row of dbo.EndPointName describing a service endpoint, with its method name, URL,
 * description, external API name and public key, owned by a Merchant and carrying audit fields.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueDataExchange.WebApi.Entities
{
    [Table(nameof(EndPointName), Schema = "dbo")]
    public class EndPointName
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [MaxLength(100)]
        public string? MethodName { get; set; }

        [MaxLength(100)]
        public string? ServiceUrl { get; set; }

        [MaxLength(200)]
        public string? ServiceDescription { get; set; }

        /// <summary>
        /// Unlike Authentication.MerchantId this id is not nullable, so every endpoint row must
        /// name a merchant.
        /// </summary>
        public int MerchantId { get; set; }

        [MaxLength(20)]
        public string? CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        [MaxLength(20)]
        public string? ModifiedBy { get; set; }

        public DateTime? ModifiedOn { get; set; }

        [MaxLength(10)]
        public string? ExternalApiName { get; set; }

        public string? ExternalApiPublicKey { get; set; }

        /// <summary>
        /// Because of the required modifier, any new EndPointName must set Merchant in its object
        /// initializer even though the constructor takes no arguments.
        /// </summary>
        public required Merchant Merchant { get; set; }

        public EndPointName() { }
    }
}
