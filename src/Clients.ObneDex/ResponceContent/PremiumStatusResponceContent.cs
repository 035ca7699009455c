/*
 * Deserialized from both GetPremiumStatus replies; the properties object maps to
 * PremiumStatusProperties and status maps to the PremiumStatus enum.
 */
using Clients.ObneDex.Enum;
using Newtonsoft.Json;

namespace Clients.ObneDex.ResponceContent
{
    /// <summary>
    /// Статус премиум услуги пользователя
    /// </summary>
    public sealed class PremiumStatusResponceContent
    {
        [JsonProperty("properties")]
        public PremiumStatusProperties Properties { get; set; }

        [JsonProperty("status")]
        public PremiumStatus Status { get; set; }
    }
}
