/*
 * Newtonsoft.Json contracts for collection agencies paired with revenue items, wrapped in an
 * envelope that carries the rows along with count and summary fields under camelCase JSON names.
 */
using Newtonsoft.Json;

namespace RevenueDataExchange.WebApi.Dtos
{
    public class CollectionAgenciesRevenueData
    {

        [JsonProperty("agencyName")]
        public string AgencyName { get; set; }

        [JsonProperty("agencyCode")]
        public string AgencyCode { get; set; }

        [JsonProperty("revenueName")]
        public string RevenueName { get; set; }

        [JsonProperty("revenueCode")]
        public string RevenueCode { get; set; }
    }

    public class CollectionAgenciesRevenueDto
    {

        [JsonProperty("data")]
        public List<CollectionAgenciesRevenueData> Data { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty("groupCount")]
        public int GroupCount { get; set; }

        /// <summary>
        /// Summary is typed as object, so whatever JSON shape arrives under "summary" deserializes
        /// without a fixed contract.
        /// </summary>
        [JsonProperty("summary")]
        public object Summary { get; set; }
    }
}
