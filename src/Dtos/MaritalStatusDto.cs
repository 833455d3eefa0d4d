/*
 * Newtonsoft.Json contracts for a marital status lookup: MaritalStatusData pairs an integer id
 * with its type label, and MaritalStatusDto wraps those rows alongside totalCount, groupCount and
 * an object-typed summary.
 */
using Newtonsoft.Json;

namespace RevenueDataExchange.WebApi.Dtos
{
    public class MaritalStatusData
    {

        [JsonProperty("maritalStatusId")]
        public int MaritalStatusId { get; set; }

        [JsonProperty("maritalStatusType")]
        public string MaritalStatusType { get; set; }
    }

    public class MaritalStatusDto
    {

        [JsonProperty("data")]
        public List<MaritalStatusData> Data { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty("groupCount")]
        public int GroupCount { get; set; }

        [JsonProperty("summary")]
        public object Summary { get; set; }
    }
}
