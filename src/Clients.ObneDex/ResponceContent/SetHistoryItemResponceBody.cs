/*
 * JSON body posted by both SetHistoryItem overloads. The LocationId property is written under the
 * key client_id, and the other properties use order_id, pay_time and preferences.
 */
using Clients.ObneDex.Models;
using Newtonsoft.Json;
using System;

namespace Clients.ObneDex.ResponceContent
{
    public sealed class SetHistoryItemResponceBody
    {
        [JsonProperty("client_id")]
        public string LocationId { get; set; }

        [JsonProperty("order_id")]
        public Guid OrderId { get; set; }

        [JsonProperty("pay_time")]
        public DateTime PayTime { get; set; }

        [JsonProperty("preferences")]
        public Preference[] Preferences { get; set; }
    }
}
