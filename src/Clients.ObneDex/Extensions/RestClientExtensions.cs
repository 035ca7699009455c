/*
 * Logging and retry wrappers around RestSharp's synchronous Execute. Execute times a call, turns a
 * thrown exception into an error response, and passes request, response and elapsed time to
 * ExecuteToLog. SafeExecute wraps Execute in a Polly wait-and-retry policy, and CachedExecute
 * stores whole responses in an IAppCache under a key built from the request. ExecuteToLog uses
 * TokenClient.GrantTypeParamName to recognise token requests.
 */
using Clients.ObneDex.Clients;
using LazyCache;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using RestSharp;
using Serilog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Clients.ObneDex.Extensions
{
    public static class RestClientExtensions
    {
        /// <summary>
        /// Writes one log entry per call: a bare Error when no response exists, a short Error for
        /// timeouts, a detailed Error for other failures, and Information otherwise. Any exception
        /// while logging is caught so logging does not break the request path.
        /// </summary>
        private static void ExecuteToLog(RestClient client, RestRequest request, RestResponse response, ILogger logger, Stopwatch stopwatch)
        {
            try
            {
                // Form and query parameters are logged under Params, and headers other than
                // Authorization under Json, so the Basic credentials stay out of the log.
                var requestBody = new
                {
                    Resource = request.Resource,
                    Params = request.Parameters?.Where(i => i.Type == ParameterType.GetOrPost).ToDictionary(item => item.Name, item => item.Value),
                    Json = request.Parameters?.Where(i => i.Type == ParameterType.HttpHeader && !string.Equals(i.Name, "Authorization", StringComparison.OrdinalIgnoreCase)).ToDictionary(item => item.Name, item => item.Value)
                };
                // A request carrying grant_type is treated as a token request; its successful
                // response body is replaced with null so the issued token is not logged, while
                // failed bodies still are.
                bool isTokenRequest = request.Parameters?.Any(i => i.Type == ParameterType.GetOrPost && i.Name == TokenClient.GrantTypeParamName) == true;
                var responseBody = new
                {
                    ExecutionTimeSpan = stopwatch.Elapsed,
                    Status = response?.StatusCode,
                    Content = isTokenRequest && response?.IsSuccessful == true ? null : response?.Content,
                    Error = response?.ErrorMessage,
                    Uri = response?.ResponseUri
                };

                if (response == null)
                {
                    logger?.Error(
                        "{Method} {AbsolutePath} failed.",
                        request.Method, client.BuildUri(request).AbsolutePath
                    );
                }
                else
                if (response.ErrorException != null || !response.IsSuccessful)
                {
                    // Exact type match, so a subclass of TaskCanceledException falls through to
                    // the detailed branch.
                    if (response.ErrorException?.GetType() == typeof(TaskCanceledException))
                        logger.Error(
                            "{Method} {AbsolutePath} failed: Response timed out.",
                            request.Method, client.BuildUri(request).AbsolutePath
                        );
                    else
                        logger.Error(response.ErrorException,
                            "{Method} {AbsolutePath} failed.\n{@Request}\n{@Response}",
                            request.Method, client.BuildUri(request).AbsolutePath, requestBody, responseBody
                        );
                }
                else
                    logger?.Information(response.ErrorException,
                        "{Method} {AbsolutePath}\n{@Request}\n{@Response}",
                        request.Method, client.BuildUri(request).AbsolutePath, requestBody, responseBody
                    );
            }
            catch (Exception ex)
            {
                logger?.Error(ex, ex.Message);
            }
        }

        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (request == null) throw new ArgumentNullException(nameof(request));

            RestResponse<T> resp = null;
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Assigning inside the return lets the finally block see the response, or the
            // synthesized error response, and log it after the stopwatch stops.
            try { return resp = client.Execute<T>(request); }
            catch (Exception ex)
            {
                // Exceptions are not rethrown: callers get a response with StatusCode 0 and
                // ErrorException set, which is exactly what SafeExecute retries on.
                return resp = new RestResponse<T> { ErrorException = ex, ErrorMessage = ex.Message };
            }
            finally
            {
                stopwatch.Stop();
                ExecuteToLog(client, request, resp, logger, stopwatch);
            }
        }

        /// <summary>
        /// Non-generic twin of Execute&lt;T&gt; for requests whose body is not deserialized.
        /// </summary>
        public static RestResponse Execute(this RestClient client, RestRequest request, ILogger logger)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (request == null) throw new ArgumentNullException(nameof(request));

            RestResponse resp = null;
            Stopwatch stopwatch = Stopwatch.StartNew();
            try { return resp = client.Execute(request); }
            catch (Exception ex)
            {
                return resp = new RestResponse { ErrorException = ex, ErrorMessage = ex.Message };
            }
            finally
            {
                stopwatch.Stop();
                ExecuteToLog(client, request, resp, logger, stopwatch);
            }
        }

        public static RestResponse<T> SafeExecute<T>(this RestClient client, RestRequest request, ILogger logger, int retryCount = 5, int sleepSeconds = 1) where T : class
        {
            if (client == null) throw new ArgumentNullException(nameof(client));

            // Handled results are StatusCode 0, meaning no HTTP status was received, or any
            // ErrorException. Waits are constant at sleepSeconds each, so the defaults give up to
            // 6 attempts 1 second apart. Each retry is logged at Information with status, wait,
            // attempt number, URI and body.
            RetryPolicy<RestResponse<T>> policy = Policy
                .HandleResult<RestResponse<T>>(item => item.StatusCode == 0)
                .OrResult(item => item.ErrorException != null)
                .WaitAndRetry(retryCount,
                              s => TimeSpan.FromSeconds(sleepSeconds),
                              (restResponse, timeSpan, retryNumber, context) => logger.Information(
                                  "Request failed. HttpStatusCode={StatusCode}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}. Uri={ResponseUri}; RequestResponse={Content}",
                                  restResponse.Result.StatusCode,
                                  timeSpan,
                                  retryNumber, restResponse.Result.ResponseUri,
                                  restResponse.Result.Content));

            // Each attempt goes through the logging Execute, so every try appears in the log;
            // after the last retry the final failed response is returned, not thrown.
            return policy.Execute(() => client.Execute<T>(request, logger));
        }

        public static RestResponse SafeExecute(this RestClient client, RestRequest request, ILogger logger, int retryCount = 5, int sleepSeconds = 1)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));

            RetryPolicy<RestResponse> policy = Policy
                .HandleResult<RestResponse>(item => item.StatusCode == 0)
                .OrResult(item => item.ErrorException != null)
                .WaitAndRetry(retryCount,
                              s => TimeSpan.FromSeconds(sleepSeconds),
                              (restResponse, timeSpan, retryNumber, context) => logger.Information(
                                  "Request failed. HttpStatusCode={StatusCode}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}. Uri={ResponseUri}; RequestResponse={Content}",
                                  restResponse.Result.StatusCode,
                                  timeSpan,
                                  retryNumber, restResponse.Result.ResponseUri,
                                  restResponse.Result.Content));

            // Same policy and retry behaviour as the generic overload.
            return policy.Execute(() => client.Execute(request, logger));
        }

        public static RestResponse<T> CachedExecute<T>(this RestClient client, RestRequest request, ILogger logger, IAppCache appCache, int expiresSeconds = 30) where T : class
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            
            // Same key scheme as TokenClient: resource plus the summed hash codes of parameter
            // values.
            string key = $"{request.Resource}-{request.Parameters?.Sum(item => (long)item.Value.GetHashCode())}";
            // Whole responses, failures included, are cached for expiresSeconds (30 by default),
            // and the factory runs only on a miss. With no logger, RestSharp's own Execute is used
            // and nothing is logged.
            return appCache.GetOrAdd(key, () => logger != null ? client.Execute<T>(request, logger) : client.Execute<T>(request), DateTimeOffset.Now.AddSeconds(expiresSeconds));
        }
    }
}
