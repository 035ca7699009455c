/*
 * Fetches an OAuth 2.0 client-credentials token with a form-encoded POST to the token resource,
 * using a Basic header from the config. The request is retried on transport failure, and when a
 * cache is supplied the reply is cached for the token's expires_in lifetime. Errors do not escape
 * GetToken; it returns an empty GetTokenResponceContent instead.
 */
using Clients.ObneDex.Extensions;
using Clients.ObneDex.Interfaces;
using Clients.ObneDex.Models;
using Clients.ObneDex.ResponceContent;
using LazyCache;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using System;
using System.Linq;
using System.Net;

namespace Clients.ObneDex.Clients
{
    public sealed class TokenClient
    {
        private const string UriPathForGetToken = "token";
        private const string AuthorizationSchemeName = "Basic";
        private const string AuthorizationHeaderName = "Authorization";
        private const string ContentTypeHeaderName = "Content-Type";
        private const string ContentTypeHeaderValue = "application/x-www-form-urlencoded";
        internal const string GrantTypeParamName = "grant_type";
        private const string GrantTypeParamValue = "client_credentials";

        public readonly RestClient _restClient;
        public readonly IObmenoConfig _config;
        public readonly IAppCache _appCache;

        public TokenClient(IObmenoConfig config, IAppCache appCache = default)
        {
            _config = config;
            // Left null when no cache is passed, which makes GetToken call the server every time.
            _appCache = appCache;
            ServicePointManager.UseNagleAlgorithm = false;
            // Unlike the base clients, no authenticator is attached and at most one redirect is
            // followed.
            _restClient = new RestClient(new RestClientOptions
            {
                BaseUrl = new Uri(_config.Server),
                MaxTimeout = Convert.ToInt32(TimeSpan.FromSeconds(5).TotalMilliseconds),
                FollowRedirects = true,
                MaxRedirects = 1
            }).UseNewtonsoftJson();
        }

        public GetTokenResponceContent GetToken()
        {
            GetTokenResponceContent result;
            try
            {
                RestRequest request = new RestRequest(UriPathForGetToken, Method.Post)
                    .AddHeader(AuthorizationHeaderName, $"{AuthorizationSchemeName} {_config.AuthorizationToken}")
                    .AddHeader(ContentTypeHeaderName, ContentTypeHeaderValue)
                    .AddParameter(GrantTypeParamName, GrantTypeParamValue, true);
                // Cache key is the resource plus the sum of the hash codes of all parameter
                // values, here the Authorization, Content-Type and grant_type values, so a changed
                // AuthorizationToken normally gives a new entry.
                string key = $"{request.Resource}-{request.Parameters?.Sum(item => (long)item.Value.GetHashCode())}";
                if (_appCache == null)
                {
                    // retryCount 3 with no delay means up to four immediate attempts; null Data
                    // becomes an empty result.
                    result = _restClient.SafeExecute<GetTokenResponceContent>(request, Log.Logger, retryCount: 3, sleepSeconds: 0)?.Data ?? new GetTokenResponceContent();
                }
                else if (_appCache.TryGetValue<object>(key, out _))
                {
                    Log.Information("Resource: {Resource} responce get from cache.", request.Resource);
                    result = _appCache.Get<GetTokenResponceContent>(key);
                }
                else
                {
                    var resp = _restClient.SafeExecute<GetTokenResponceContent>(request, Log.Logger, retryCount: 3, sleepSeconds: 0);
                    // The response is fetched before GetOrAdd, so the factory only wraps the
                    // result. A successful reply is cached until now plus ExpiresIn; for example,
                    // expires_in 3600 keeps it for one hour. A failed or empty reply gets an
                    // expiry of now, so it is not reused.
                    result = _appCache.GetOrAdd(key, () => resp?.Data ?? new GetTokenResponceContent(),
                        resp == null || !resp.IsSuccessful || resp.Data == null
                            ? DateTimeOffset.Now
                            : DateTimeOffset.Now.AddSeconds(resp.Data.ExpiresIn));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Authorization request failed with error: {ErrorMessage}", ex.Message);
                result = new GetTokenResponceContent();
            }
            return result;
        }
    }
}
