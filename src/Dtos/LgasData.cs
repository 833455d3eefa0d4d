/*
 * A flat Lga row holding only code and name, mapped to camelCase JSON keys.
 */
using Newtonsoft.Json;

namespace RevenueDataExchange.WebApi.Dtos
{
    public class LgasData
    {

        [JsonProperty("lgaCode")]
        public string LgaCode { get; set; }

        [JsonProperty("lgaName")]
        public string LgaName { get; set; }
    }
}
