/*
 * Token endpoint reply. TokenClient caches a successful reply for ExpiresIn seconds; a failed call
 * yields an instance with all properties at their defaults.
 */
using Newtonsoft.Json;

namespace Clients.ObneDex.ResponceContent
{
    public sealed class GetTokenResponceContent
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
