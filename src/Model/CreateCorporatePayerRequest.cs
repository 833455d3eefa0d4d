/*
 * Input for creating or updating a corporate payer; [Required] marks the fields that validation
 * checks.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class CreateCorporatePayerRequest
{
    [Required]
    public string CompanyName { get; set; }

    [Required]
    public string CompanyAddress { get; set; }

    [Required]
    public string CACRegNumber { get; set; }
    public DateTime? CACRegDate { get; set; } 

    /// <summary>
    /// An int is never null, so [Required] does not reject a missing id; it arrives as 0.
    /// </summary>
    [Required]
    public int OperationalStateId { get; set; }

    [Required]
    public int OperationalLgaId { get; set; }
    public string ContactName { get; set; }
    public string ContactPhoneNo { get; set; }
    public string ContactEmail { get; set; }
    public string Designation { get; set; }
    public string JTBTIN { get; set; }
    [Required]
    public string PlatFormCode { get; set; }    
    public string NIN { get; set; }
    /// <summary>
    /// UpdatePreviousRecord is a plain bool, so omitting it gives false.
    /// </summary>
    public bool UpdatePreviousRecord { get; set; }
    public string? PayerId { get; set; }
}
