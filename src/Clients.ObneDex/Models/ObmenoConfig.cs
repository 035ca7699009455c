/*
 * Settings shared by the clients: Server is the base address, and AuthorizationToken feeds
 * TokenClient's Basic header. Default builds a fresh instance on every access.
 */
using Clients.ObneDex.Interfaces;

namespace Clients.ObneDex.Models
{
    public sealed class ObmenoConfig : IObmenoConfig
    {
        public string Server { get; set; }
        public string AuthorizationToken { get; set; }
        public string LocationId { get; set; }

        public static ObmenoConfig Default => new ObmenoConfig()
        {
            Server = "https://api.obmeno.ru",
            AuthorizationToken = string.Empty,
            LocationId = string.Empty
        };
    }
}
