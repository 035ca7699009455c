/*
 * One classification entry in the preferences array posted by SetHistoryItem, serialized with the
 * lowercase JSON names type, percent and size.
 */
using Clients.ObneDex.ResponceContent;
using Newtonsoft.Json;
using System;

namespace Clients.ObneDex.Models
{
    public sealed class Preference
    {
        [JsonProperty("type")]
        public Enum.PreferenceType Type { get; set; }

        [JsonProperty("percent")]
        public decimal Percent { get; set; }

        [JsonProperty("size")]
        public decimal Size { get; set; }
    }
}
