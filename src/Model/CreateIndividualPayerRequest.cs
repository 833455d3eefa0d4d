/*
 * The payer registration body that ServiceManager.CreateIndividualPayerAsync posts unchanged to
 * the DataExchange through Newtonsoft.Json, so properties go out under the names declared here.
 * Model validation checks the Required attributes before the service sees the request.
 */
namespace RevenueDataExchange.WebApi.Model;

using System.ComponentModel.DataAnnotations;

/// <summary>
/// Individual payer registration, the counterpart of the corporate and others requests. Only the
/// Required fields are validated.
/// </summary>
public class CreateIndividualPayerRequest
{
    public string? Title { get; set; }

    [Required]
    public string FirstName { get; set; }
    public string? MiddleName { get; set; }

    [Required]
    public string LastName { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public int? GenderId { get; set; }
    public int? MaritalStatusId { get; set; }

    [Required]
    public string ContactAddress { get; set; }
    public string ContactPhoneNo { get; set; }
    public string ContactEmail { get; set; }

    /// <summary>
    /// [Required] on a non-nullable int does not reject a value that is absent from the JSON,
    /// because it binds as 0; checking the id values is left to the DataExchange.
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
