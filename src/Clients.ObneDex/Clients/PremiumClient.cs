/*
 * Wraps the premium-status endpoints: status lookup by user Guid or by card code, posting a
 * purchase history item by either key, and fetching a partner location. Each method builds a
 * RestRequest against the inherited RestClient, whose authenticator is set in the base class. The
 * request goes through either the logging Execute extension or the retrying SafeExecute extension.
 * Failures come back as a response object rather than an exception, so callers inspect
 * ErrorException and IsSuccessful.
 */
using Clients.ObneDex.Base;
using Clients.ObneDex.Extensions;
using Clients.ObneDex.Interfaces;
using Clients.ObneDex.Models;
using Clients.ObneDex.ResponceContent;
using LazyCache;
using RestSharp;
using Serilog;
using System;

namespace Clients.ObneDex.Clients
{
    public sealed class PremiumClient : BaseObmenoClient, IPremiumClient
    {
        /// <summary>
        /// Relative to Config.Server; {0} takes the user Guid, which string.Format renders in the
        /// default hyphenated lowercase form. SetHistoryItem posts to this same path.
        /// </summary>
        private const string UriPathForGetPremiumStatus = "classification-obnedex-api/1.0.5/{0}";
        /// <summary>
        /// Same path keyed by card code; the Guid and string overloads differ only in which
        /// template they fill.
        /// </summary>
        private const string UriPathForGetPremiumStatusByCode = "classification-obnedex-api/1.0.5/code/{0}";
        private const string UriPathForGetLocationData = "classification-obnedex-api/1.0.5/pass/partners/locations/{0}";

        public PremiumClient(IObmenoConfig config, IAppCache appCache = default)
            : base(config, appCache)
        {
        }

        /// <summary>
        /// Получение статуса КП пользователя по его идентификатору
        /// </summary>
        /// <param name="clientId">Идентификатор пользователя</param>
        public RestResponse<PremiumStatusResponceContent> GetPremiumStatus(Guid clientId)
        {
            // The Execute extension already catches and logs transport exceptions; this catch
            // covers the rest, so callers receive a response carrying ErrorException instead of a
            // thrown exception.
            try
            {
                var request = new RestRequest
                {
                    Resource = string.Format(UriPathForGetPremiumStatus, clientId),
                    Method = Method.Get
                };
                // Passing Log.Logger makes the extension log method, path, elapsed time and status
                // of each call.
                return RestClient.Execute<PremiumStatusResponceContent>(request, Log.Logger);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The request ended with an error: {ErrorMessage}", ex.Message);
                // Data stays null here; only the error fields are filled.
                return new RestResponse<PremiumStatusResponceContent> { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Получение статуса КП пользователя по коду карты
        /// </summary>
        /// <param name="code">Код карты</param>
        public RestResponse<PremiumStatusResponceContent> GetPremiumStatus(string code)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = string.Format(UriPathForGetPremiumStatusByCode, code),
                    Method = Method.Get
                };
                return RestClient.Execute<PremiumStatusResponceContent>(request, Log.Logger);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The request ended with an error: {ErrorMessage}", ex.Message);
                return new RestResponse<PremiumStatusResponceContent> { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Отправка информации о покупках пользователя с картой МТС Premium
        /// </summary>
        /// <param name="clientId">Идентификатор пользователя</param>
        public RestResponse SetHistoryItem(Guid clientId, string locationId, Guid orderId, DateTime payTime, Preference[] preferences)
        {
            try
            {
                // POST with a JSON body; the Content-Type and Accept headers are set explicitly
                // alongside AddBody.
                RestRequest request = new RestRequest
                {
                    Resource = string.Format(UriPathForGetPremiumStatus, clientId),
                    Method = Method.Post
                }.AddHeader("Content-Type", "application/json")
                .AddHeader("Accept", "application/json")
                .AddBody(new SetHistoryItemResponceBody
                {
                    LocationId = locationId,
                    OrderId = orderId,
                    PayTime = payTime,
                    Preferences = preferences
                });
                // Retries only when StatusCode is 0 or ErrorException is set, with up to 26
                // attempts and 5 seconds between them. With the 5-second client timeout, an
                // unreachable server can block this call for about 26 × 5 + 25 × 5 = 255 seconds.
                return RestClient.SafeExecute(request, Log.Logger, 25, 5);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The request ended with an error: {ErrorMessage}", ex.Message);
                return new RestResponse { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Отправка информации о покупках пользователя с картой МТС Premium по коду карты
        /// </summary>
        /// <param name="code">Код карты пользователя</param>
        /// <param name="locationId">>Идентификатор точки продаж партнёра.</param>
        /// <param name="orderId">Id покупки</param>
        /// <param name="payTime">Время покупки</param>
        /// <param name="preferences">Массив с результатом классификации позиций в чеке.</param>
        public RestResponse SetHistoryItem(string code, string locationId, Guid orderId, DateTime payTime, Preference[] preferences)
        {
            try
            {
                // Identical to the Guid overload except that the card code fills the path
                // template.
                RestRequest request = new RestRequest
                {
                    Resource = string.Format(UriPathForGetPremiumStatusByCode, code),
                    Method = Method.Post
                }.AddHeader("Content-Type", "application/json")
                .AddHeader("Accept", "application/json")
                .AddBody(new SetHistoryItemResponceBody
                {
                    LocationId = locationId,
                    OrderId = orderId,
                    PayTime = payTime,
                    Preferences = preferences
                });
                // Same retry budget as the Guid overload, so the same worst-case blocking time
                // applies.
                return RestClient.SafeExecute(request, Log.Logger, 25, 5);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The request ended with an error: {ErrorMessage}", ex.Message);
                return new RestResponse { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Инструмент позволяет получить информацию о торговой точке по МТС ID.
        /// </summary>
        /// <param name="locationId">Идентификатор точки продаж партнёра.</param>
        public RestResponse<LocationDataResponceContent> GetLocationData(string locationId) 
        {
            try
            {
                // locationId fills the last path segment; the reply is deserialized into
                // LocationDataResponceContent.
                var request = new RestRequest
                {
                    Resource = string.Format(UriPathForGetLocationData, locationId),
                    Method = Method.Get
                };
                return RestClient.Execute<LocationDataResponceContent>(request, Log.Logger);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The request ended with an error: {ErrorMessage}", ex.Message);
                return new RestResponse<LocationDataResponceContent>();
            }
        }
    }
}
