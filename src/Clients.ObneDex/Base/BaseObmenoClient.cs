/*
 * Shared base for the API clients: binds one RestClient to Config.Server with a 5-second timeout,
 * at most two redirects and Newtonsoft JSON, and attaches an ObmenoAuthenticator built from the
 * same config and cache.
 */
using Clients.ObneDex.Interfaces;
using LazyCache;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System;

namespace Clients.ObneDex.Base
{
    public abstract class BaseObmenoClient
    {
        public RestClient RestClient { get; private set; }
        public IObmenoConfig Config { get; private set; }
        public IAppCache AppCache { get; private set; }

        protected BaseObmenoClient(IObmenoConfig config, IAppCache appCache = default)
        {
            Config = config;
            // Process-wide static switch, so it affects every ServicePoint created afterwards, not
            // only this client's.
            System.Net.ServicePointManager.UseNagleAlgorithm = false;
            RestClient = new RestClient(new RestClientOptions
            {
                BaseUrl = new Uri(Config.Server),
                MaxTimeout = Convert.ToInt32(TimeSpan.FromSeconds(5).TotalMilliseconds),
                FollowRedirects = true,
                MaxRedirects = 2,
                ThrowOnDeserializationError = false,
                Expect100Continue = true
            })
            {
                Authenticator = new ObmenoAuthenticator(config, appCache)
            }.UseNewtonsoftJson();
            // The authenticator gets appCache as passed, possibly null; only this property falls
            // back to a new CachingService.
            AppCache = appCache ?? new CachingService();
        }
    }
}
