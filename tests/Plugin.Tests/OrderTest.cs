using System;
using System.Collections.Generic;
using Clients.ObneDex.Clients;
using Plugin.ObneDex.App.Interfaces;
using Plugin.ObneDex.App.Models;
using Plugin.ObneDex.App.Services;
using Resto.Front.Api.Host;

namespace Plugin.Tests
{
    /// <summary>
    /// The plugin initialized on the host, with a product to order and a recording double of the notification service
    /// </summary>
    public abstract class OrderTest : PluginTest
    {
        protected readonly RecordingNotifications Notifications = new RecordingNotifications();
        private readonly Product _product = new Product { Name = "Капучино", Price = 200 };

        protected OrderTest()
        {
            Host.Products.Add(_product);
            // This runs after the base constructor, so the host is already started and the
            // configuration file is in place.
            ObneDex.PluginContext.Initialize();
        }

        /// <summary>AddPreference as the order-edit window calls it, on a new order of the host</summary>
        protected Order AddPreference(Guid client, Order order = null)
        {
            // By default this creates a new order with the 200 product. Passing an order applies
            // the preference again to that same order.
            order = order ?? Host.CreateOrder(_product);
            // Each call gets its own client and cache, so no token or status carries over between
            // calls.
            new ObneDexHelper(new PremiumClient(Config, NewCache()), Notifications)
                .AddPreference(new AddedDiscountInformation { UserId = client, Order = order, OperationService = Host });
            return order;
        }

        /// <summary>
        /// Every discount type is 10 percent. On the 200 product that gives the size of 20 checked
        /// in the history tests.
        /// </summary>
        protected void AddDiscountType(string name) => Host.DiscountTypes.Add(new DiscountType { Name = name, Percent = 10 });

        protected sealed class RecordingNotifications : IObneDexNotificationService
        {
            public List<ObneDexNotification> Shown { get; } = new List<ObneDexNotification>();

            /// <summary>
            /// This always declines, so no test depends on the configuration dialog.
            /// </summary>
            public bool ShowConfirmConfigDialog(string address) => false;

            public void ShowPreferenceNotify(ObneDexNotification value) => Shown.Add(value);
        }
    }
}
