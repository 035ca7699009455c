using System.Linq;
using Resto.Front.Api.Host;
using Xunit;

namespace Plugin.Tests
{
    public class PurchaseHistoryTests : OrderTest
    {
        public PurchaseHistoryTests()
        {
            AddDiscountType("ObneDex скидка");
            ObneDex.PluginContext.ObneDexPreference.Start();
        }

        [Fact]
        public void PaidOrderWithAPreferenceIsSentOnce()
        {
            var order = AddPreference(ActiveClient);
            Host.PrintBill(order);
            // Printing the bill alone sends nothing; the send only happens on close.
            Assert.Empty(Api.History);
            Host.CloseOrder(order);
            // A second close raises the order change again, and Single shows the item is not sent
            // twice.
            Host.CloseOrder(order);

            var (guid, body) = Api.History.Single();
            Assert.Equal(ActiveClient.ToString(), guid);
            Assert.Equal("loc-1", (string)body["client_id"]);
            Assert.Equal(order.Id, (System.Guid)body["order_id"]);
            Assert.Equal(order.BillTime, (System.DateTime)body["pay_time"]);
            var preference = body["preferences"].Single();
            Assert.Equal("percent", (string)preference["type"]);
            // The one product's price of 200 at 10 percent gives a size of 20.
            Assert.Equal(20m, (decimal)preference["size"]);
            Assert.Equal(10m, (decimal)preference["percent"]);
        }

        [Fact]
        public void OrderWithoutAPreferenceSendsNothing()
        {
            Host.CloseOrder(Host.CreateOrder(Host.Products.ToArray()));

            Assert.Empty(Api.History);
        }
    }
}
