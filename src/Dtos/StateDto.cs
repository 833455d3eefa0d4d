/*
 * Newtonsoft.Json contracts for a state lookup list, where StateData carries an integer id, code
 * and name, and StateDto wraps the rows with totalCount, groupCount and a summary of any JSON
 * shape.
 */
using Newtonsoft.Json;

namespace RevenueDataExchange.WebApi.Dtos
{
    public class StateData
    {

        [JsonProperty("stateId")]
        public int StateId { get; set; }

        [JsonProperty("stateCode")]
        public string StateCode { get; set; }

        [JsonProperty("stateName")]
        public string StateName { get; set; }
    }

    public class StateDto
    {

        [JsonProperty("data")]
        public List<StateData> Data { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty("groupCount")]
        public int GroupCount { get; set; }

        [JsonProperty("summary")]
        public object Summary { get; set; }
    }
}
