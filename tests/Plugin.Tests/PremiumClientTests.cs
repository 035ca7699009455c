using System;
using System.IO;
using System.Linq;
using System.Net;
using Clients.ObneDex.Clients;
using Clients.ObneDex.Enum;
using Clients.ObneDex.Models;
using Plugin.Extension;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    public class PremiumClientTests : PluginTest
    {
        [Fact]
        public void PremiumStatusByGuidAndByCardCodeReuseTheCachedToken()
        {
            var client = new PremiumClient(Config, NewCache());

            var byGuid = client.GetPremiumStatus(ActiveClient);
            var byCode = client.GetPremiumStatus("2222222222");

            Assert.Equal(HttpStatusCode.OK, byGuid.StatusCode);
            Assert.Equal(PremiumStatus.Active, byGuid.Data.Status);
            Assert.Equal(HttpStatusCode.OK, byCode.StatusCode);
            Assert.Equal(InactiveClient, byCode.Data.Properties.Guid);
            Assert.Equal(PremiumStatus.Inactive, byCode.Data.Status);
            // Both lookups share one client and its cache, so a single request to the token
            // endpoint shows the second call reused the cached token.
            Assert.Equal(1, Api.TokenRequests);
        }

        [Fact]
        public void TheIssuedAccessTokenStaysOutOfTheLog()
        {
            var log = new StringWriter();
            var console = Console.Out;
            var logger = Log.Logger;
            // The log is read from Console.Out, where the test expects IikoSink output to land.
            // Both the console writer and the global Serilog logger are swapped here and restored
            // in finally.
            Console.SetOut(log);
            Log.Logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger();
            try
            {
                var token = new TokenClient(Config, NewCache()).GetToken();

                Assert.False(string.IsNullOrEmpty(token.AccessToken));
                // The token request itself is logged, by its path, while the token value must not
                // appear.
                Assert.Contains("\"/token\"", log.ToString());
                Assert.DoesNotContain(token.AccessToken, log.ToString());
            }
            finally
            {
                Log.Logger = logger;
                Console.SetOut(console);
            }
        }

        [Fact]
        public void WrongAuthorizationTokenFailsWithoutThrowing()
        {
            // Config belongs to this test instance, so the change does not carry over to other
            // tests.
            Config.AuthorizationToken = "wrong";

            var response = new PremiumClient(Config, NewCache()).GetPremiumStatus(ActiveClient);

            Assert.NotEqual(HttpStatusCode.OK, response.StatusCode);
            Assert.NotNull(response.ErrorException);
        }

        [Fact]
        public void SetHistoryItemReachesObneDex()
        {
            var orderId = Guid.NewGuid();
            var payTime = new DateTime(2026, 12, 1, 12, 30, 0);

            var response = new PremiumClient(Config, NewCache()).SetHistoryItem(ActiveClient, "loc-1", orderId, payTime, new[]
            {
                new Preference { Type = PreferenceType.Discount, Percent = 10, Size = 20 },
                new Preference { Type = PreferenceType.Gift }
            });

            Assert.True(response.IsSuccessful);
            var (guid, body) = Api.History.Single();
            Assert.Equal(ActiveClient.ToString(), guid);
            Assert.Equal("loc-1", (string)body["client_id"]);
            Assert.Equal(orderId, (Guid)body["order_id"]);
            Assert.Equal(payTime, (DateTime)body["pay_time"]);
            // A discount preference goes out with type percent and a gift with type gift, in the
            // given order, and the discount keeps its size of 20.
            Assert.Equal(new[] { "percent", "gift" }, body["preferences"].Select(p => (string)p["type"]));
            Assert.Equal(20m, (decimal)body["preferences"][0]["size"]);
        }

        [Fact]
        public void LocationDataHasTheAddress()
        {
            var response = new PremiumClient(Config, NewCache()).GetLocationData("loc-1");

            Assert.Equal("Москва, ул. Тверская, 1", response.Data.Address);
        }
    }
}
