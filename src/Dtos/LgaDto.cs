/*
 * Newtonsoft.Json contracts for an Lga lookup list, where LgaData carries an integer id plus code
 * and name, and LgaDto wraps the rows with totalCount, groupCount and an untyped summary.
 */
using Newtonsoft.Json;

namespace RevenueDataExchange.WebApi.Dtos
{
    public class LgaData
    {

        [JsonProperty("lgaId")]
        public int LgaId { get; set; }

        [JsonProperty("lgaCode")]
        public string LgaCode { get; set; }

        [JsonProperty("lgaName")]
        public string LgaName { get; set; }
    }

    public class LgaDto
    {

        [JsonProperty("data")]
        public List<LgaData> Data { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty("groupCount")]
        public int GroupCount { get; set; }

        [JsonProperty("summary")]
        public object Summary { get; set; }
    }
}
