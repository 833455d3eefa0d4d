/*
 * Input for creating or updating a non-corporate payer, with a personal name, residence ids and an
 * optional title.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

public class CreateOthersPayerRequest
{
    public string? Title { get; set; }

    [Required]
    public string PayerName { get; set; }

    [Required]
    public string ContactAddress { get; set; }
    public string ContactPhoneNo { get; set; }
    public string ContactEmail { get; set; }

    /// <summary>
    /// These int ids arrive as 0 when omitted, since [Required] cannot reject a missing value type.
    /// </summary>
    [Required]
    public int StateResidenceId { get; set; }

    [Required]
    public int LgaResidenceId { get; set; }
    public string JTBTIN { get; set; }
    [Required]
    public string PlatFormCode { get; set; }
    public string NIN { get; set; }
    public bool UpdatePreviousRecord { get; set; }
    public string? PayerId { get; set; }

}
