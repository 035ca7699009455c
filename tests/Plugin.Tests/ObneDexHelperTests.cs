using System;
using System.Linq;
using Plugin.ObneDex.App.Helpers;
using Plugin.ObneDex.App.Models;
using Plugin.ObneDex.App.Validators;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Host;
using Xunit;
using OrderExtensions = Plugin.ObneDex.App.Extensions.Order.OrderExtensions;

namespace Plugin.Tests
{
    public class ObneDexHelperTests : OrderTest
    {
        [Fact]
        public void ActiveClientGetsTheDiscount()
        {
            // Written in capitals, unlike the other tests, so the helper must still find the
            // discount type under this spelling.
            AddDiscountType("OBNEDEX скидка");

            var order = AddPreference(ActiveClient);

            Assert.Equal("OBNEDEX скидка", order.Discounts.Single().DiscountType.Name);
            var information = OrderExtensions.GetExternalData<ObneDexDiscountInformation>(order, "ObneDexPlugin", Host);
            Assert.Equal(ActiveClient, information.PremiumStatus.Guid);
            Assert.Equal(PerfomanceType.Discount, information.Type);
            Assert.True(Notifications.Shown.Single().IsSuccess);
        }

        [Fact]
        public void InactiveClientGetsNothing()
        {
            AddDiscountType("ObneDex скидка");

            var order = AddPreference(InactiveClient);

            Assert.Empty(order.Discounts);
            Assert.Empty(order.ExternalData);
            Assert.Equal("Подписка не активна", Notifications.Shown.Single().Message);
            Assert.False(Notifications.Shown.Single().IsSuccess);
        }

        [Fact]
        public void WithoutTheDiscountTheGiftProductIsAddedOnce()
        {
            AddDiscountType("ObneDex подарок");
            var category = new ProductCategory { Name = "ObneDex подарок" };
            Host.Categories.Add(category);
            var gift = new Product { Name = "Круассан", Category = category };
            Host.Products.Add(gift);

            // The inner call creates the order and adds the gift, and the outer call repeats it on
            // the same order. Single then shows the gift was not added a second time. The order
            // also holds the other product, hence the filter by product.
            var order = AddPreference(ActiveClient, AddPreference(ActiveClient));

            Assert.Single(order.Items.OfType<IOrderProductItem>(), item => item.Product == gift);
            Assert.Empty(order.Discounts);
        }

        [Theory]
        [InlineData("https://premium.obmeno.ru/bonus/0b7e1d2c-3f4a-4b5c-8d9e-0f1a2b3c4d5e", true)]
        [InlineData("", false)]
        [InlineData("https://example.com/bonus/0b7e1d2c-3f4a-4b5c-8d9e-0f1a2b3c4d5e", false)]
        [InlineData("https://premium.obmeno.ru/bonus/", false)]
        public void BonusLinkValidatorAcceptsOnlyAPremiumLinkWithAGuid(string link, bool isValid)
        {
            Assert.Equal(isValid, new BonusLinkValidator().Validate(link).IsValid);
        }
    }
}
