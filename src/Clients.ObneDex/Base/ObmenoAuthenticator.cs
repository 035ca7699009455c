/*
 * Attaches an access token to each outgoing RestSharp request as the Authorization header,
 * fetching it through a TokenClient built per call from the shared config and cache. Any failure,
 * including an empty response or blank token, is logged and returned as a faulted ValueTask
 * instead of thrown directly.
 */
using System;
using Clients.ObneDex.Clients;
using Clients.ObneDex.Interfaces;
using LazyCache;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;

namespace Clients.ObneDex.Base
{
	public sealed class ObmenoAuthenticator : IAuthenticator
	{
		private const string NameParamToken = "Authorization";

		private readonly IObmenoConfig _config;
		public readonly IAppCache _appCache;

		public ObmenoAuthenticator(IObmenoConfig config, IAppCache appCache)
		{
			_config = config;
			_appCache = appCache;
		}

		public System.Threading.Tasks.ValueTask Authenticate(RestClient client, RestRequest request)
		{
			try
			{
				var tokenClient = new TokenClient(_config, _appCache);
				var accessTokenResponse = tokenClient.GetToken();

				if (accessTokenResponse == null)
				{
					throw new UnauthorizedAccessException("Authorization request response contains no data");
				}

				if (string.IsNullOrWhiteSpace(accessTokenResponse.AccessToken))
				{
					throw new UnauthorizedAccessException("Authorization response does not contain an access token");
				}
				// With TokenType "Bearer" and AccessToken "abc" the header becomes "Bearer abc";
				// AddOrUpdate replaces an earlier value, so re-authenticating leaves one header.
				request.AddOrUpdateHeader(NameParamToken, $"{accessTokenResponse.TokenType} {accessTokenResponse.AccessToken}");

				return default;
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Authentication failed: {ErrorMessage}", ex.Message);

				return new System.Threading.Tasks.ValueTask(System.Threading.Tasks.Task.FromException(ex));
			}
		}
	}
}
