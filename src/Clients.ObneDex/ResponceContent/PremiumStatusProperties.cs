/*
 * Properties block of a premium status reply, holding a Guid and a numeric code.
 */
using Newtonsoft.Json;
using System;

namespace Clients.ObneDex.ResponceContent
{
    public sealed class PremiumStatusProperties
    {
        [JsonProperty("guid")]
        public Guid Guid { get; set; }

        [JsonProperty("code")]
        public long Code { get; set; }
    }
}
