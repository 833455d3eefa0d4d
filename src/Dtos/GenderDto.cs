/*
 * Newtonsoft.Json contracts for a gender lookup list: GenderData pairs a numeric id with its
 * label, and GenderDto wraps those rows with totalCount, groupCount and a loosely typed summary.
 */
using Newtonsoft.Json;

namespace RevenueDataExchange.WebApi.Dtos
{
    public class GenderData
    {

        [JsonProperty("genderId")]
        public int GenderId { get; set; }

        [JsonProperty("genderType")]
        public string GenderType { get; set; }
    }

    public class GenderDto
    {

        [JsonProperty("data")]
        public List<GenderData> Data { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty("groupCount")]
        public int GroupCount { get; set; }

        [JsonProperty("summary")]
        public object Summary { get; set; }
    }
}
