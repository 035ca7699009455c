/*
 * Reply of GetLocationData; only the address field is mapped.
 */
using Newtonsoft.Json;

namespace Clients.ObneDex.ResponceContent
{
    public sealed class LocationDataResponceContent
    {
        [JsonProperty("address")]
        public string Address { get; set; }
    }
}
