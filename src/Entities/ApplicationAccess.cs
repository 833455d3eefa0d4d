/*
 * Joins three tables: each row ties one Authentication to one EndPointName for one Merchant.
 * ServiceManager.ValidateCredentialsAsync loads an authentication's rows together with their
 * endpoints and takes the first non-empty ServiceUrl among them.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueDataExchange.WebApi.Entities
{
    /// <summary>
    /// Grants one authentication of a merchant access to one endpoint.
    /// </summary>
    [Table(nameof(ApplicationAccess), Schema = "dbo")]
    public class ApplicationAccess
    {
        public int Id { get; set; }
        public int EndPointNameId { get; set; }
        public int MerchantId { get; set; }
        public int AuthenticationId { get; set; }

        public virtual EndPointName EndPointName { get; set; } = null!;
        public virtual Merchant Merchant { get; set; } = null!;
        public virtual Authentication Authentication { get; set; } = null!;
    }
}
