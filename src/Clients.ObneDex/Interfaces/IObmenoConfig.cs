/*
 * Mutable connection settings for the service, which the authenticator passes to TokenClient when
 * fetching a token.
 */
using Clients.ObneDex.ResponceContent;
using RestSharp;
using RestSharp.Authenticators;

namespace Clients.ObneDex.Interfaces
{
    public interface IObmenoConfig
    {
        string AuthorizationToken { get; set; }
        string Server { get; set; }
        string LocationId { get; set; }
    }
}
