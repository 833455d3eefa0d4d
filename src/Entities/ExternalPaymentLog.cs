/*
 * Records one exchange with an external payment service in dbo.ExternalPaymentLog: the sent
 * request, the transaction id, and the raw body and code of both the initialize and the verify
 * response, plus audit fields.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueDataExchange.WebApi.Entities
{
    [Table(nameof(ExternalPaymentLog), Schema = "dbo")]
    public class ExternalPaymentLog
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [MaxLength]
        public string? SentRequest { get; set; }

        [MaxLength(100)]
        public string? TransactionId { get; set; }

        /// <summary>
        /// Every payload and code column is nullable, so a row can be saved while any of these
        /// values is still empty.
        /// </summary>
        [MaxLength]
        public string? InitializeResponse { get; set; }

        [MaxLength]
        public string? VerifyResponse { get; set; }

        [MaxLength(20)]
        public string? InitializeResponseCode { get; set; }

        [MaxLength(20)]
        public string? VerifyResponseCode { get; set; }

        [MaxLength(100)]
        public string? CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        [MaxLength(100)]
        public string? ModifiedBy { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public ExternalPaymentLog() { }
    }
}
