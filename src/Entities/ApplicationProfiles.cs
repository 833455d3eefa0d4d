using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueDataExchange.WebApi.Entities
{
    /// <summary>
    /// A client's application profile; sign-in is refused without an active, unexpired one.
    /// </summary>
    [Table(nameof(ApplicationProfiles), Schema = "dbo")]
    public class ApplicationProfiles
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [MaxLength(25)]
        public string Username { get; set; } = string.Empty;

        [MaxLength(50)]
        public string? ClientCode { get; set; }

        public bool IsActive { get; set; }

        public DateTime? ExpiryDate { get; set; }
    }
}
