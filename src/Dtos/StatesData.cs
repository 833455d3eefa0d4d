/*
 * A reduced state row with id and name only, leaving out the code that StateData carries.
 */
using Newtonsoft.Json;

namespace RevenueDataExchange.WebApi.Dtos
{
    public class StatesData
    {

        [JsonProperty("stateId")]
        public int StateId { get; set; }

        [JsonProperty("stateName")]
        public string StateName { get; set; }
    }
}
