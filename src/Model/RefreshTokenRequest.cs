/*
 * Three settable string properties with no validation attributes, so any of them may be null.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueDataExchange.WebApi.Model
{ 
    public class RefreshTokenRequest
    {
        public string UserName { get; set; }
        public string AuthKey { get; set; }
        public string RefreshToken { get; set; }
    }
}
