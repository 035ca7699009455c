/*
 * Applies an ObneDex preference to a front order for a client identified by id or by card number.
 * AddPreference asks the premium client for the subscription status and shows a failure popup when
 * the subscription is inactive. Otherwise it tries a plain discount, then a gift, then a position
 * discount, and keeps the first that takes. The result is stored on the order as external data,
 * the order is queued with PluginContext.ObneDexPreference, and a success popup is shown. Any
 * exception in that stage is only logged.
 */
using Clients.ObneDex.Interfaces;
using Newtonsoft.Json;
using Plugin.ObneDex.App.Extensions.Order;
using Plugin.ObneDex.App.Helpers;
using Plugin.ObneDex.App.Interfaces;
using Plugin.ObneDex.App.Models;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors.Stubs;
using Serilog;
using System;
using System.Linq;
using System.Net;

namespace Plugin.ObneDex.App.Services
{
    public class ObneDexHelper : IObneDexHelper
    {
        private readonly IPremiumClient _client;
        private readonly IObneDexNotificationService _notification;

        public ObneDexHelper(IPremiumClient client, IObneDexNotificationService notification)
        {
            _client = client;
            _notification = notification;
        }
        public void AddPreference(AddedDiscountInformation value)
        {
            // UserId takes priority: the card number is used only when UserId is null.
            var premiumStatus = value.UserId != null
                    ? _client.GetPremiumStatus((Guid)value.UserId)
                    : _client.GetPremiumStatus(value.UserNumber);

            // Any status other than 200 ends the method without a popup or a log entry.
            if (premiumStatus.StatusCode == HttpStatusCode.OK)
            {
                // Если подписка не активна, то скидку не добавляем
                // и отправляем сообщение об этом
                if (premiumStatus.Data.Status == Clients.ObneDex.Enum.PremiumStatus.Inactive)
                {
                    _notification.ShowPreferenceNotify(new ObneDexNotification()
                    {
                        IsSuccess = false,
                        Message = "Подписка не активна"
                    });

                    return;
                }

                // From here on, any exception from the discount calls, the external-data write or
                // the queueing is caught at the end and logged, and no popup is shown.
                try
                {
                    var obneDexInfo = new ObneDexDiscountInformation
                    {
                        ParentOrderId = value.Order.Id,
                        PremiumStatus = premiumStatus.Data.Properties
                    };

                    // Обычная скидка
                    if (obneDexInfo.Type is null
                    && value.Order.AddDiscount(Extension.Consts.NameDiscounts[1], value.OperationService))
                    {
                        obneDexInfo.Type = PerfomanceType.Discount;
                    }

                    // Подарок
                    if (obneDexInfo.Type is null)
                    {
                        // A gift applies when any active discount type's name contains
                        // NameDiscounts[2], compared in lower case.
                        var giftDiscount = value.OperationService.GetDiscountTypes()
                            .FirstOrDefault(q => q.IsActive && q.Name.ToLower()
                            .Contains(Extension.Consts.NameDiscounts[2].ToLower()));

                        if (giftDiscount != null)
                        {
                            // Type becomes Gift as soon as the discount type exists, even if no
                            // gift product is found or adding it fails, so the position discount
                            // is then never tried.
                            obneDexInfo.Type = PerfomanceType.Gift;
                            // The gift product is the first product whose category is the first
                            // category whose name contains the same text; if no category matches,
                            // giftProduct stays null.
                            var giftCategory = value.OperationService.GetProductCategories()
                                .FirstOrDefault(q => q.Name.ToLower()
                                .Contains(Extension.Consts.NameDiscounts[2].ToLower()));

                            var giftProduct = value.OperationService.GetAllProducts()
                                .FirstOrDefault(q => q.Category != null && giftCategory != null && q.Category.Id == giftCategory.Id);

                            // The product is added only if the order has no product item with that
                            // id, so a repeated call does not add a second gift.
                            if (giftProduct != null
                                && !value.Order.Items
                                .OfType<IOrderProductItem>()
                                .Any(q => q.Product.Id == giftProduct.Id))
                            {
                                try
                                {
                                    var session = value.OperationService.CreateEditSession();
                                    // Adds quantity 1 to the order's first guest; if the order
                                    // object does not implement the stub types, the casts throw
                                    // and the inner catch handles it.
                                    session.AddOrderProductItem(1, giftProduct, (IOrderStub)value.Order, (IOrderGuestItemStub)value.Order.Guests.FirstOrDefault());
                                    // The edit takes effect only on SubmitChanges with the plugin
                                    // credentials; if it fails, the failure is logged and the
                                    // method still goes on to store the preference.
                                    value.OperationService.SubmitChanges(PluginContext.Credentials, session);
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(ex, "При добавлении подарка для заказа %'{0}', произошел сбой: {1}", value.Order.Number, ex.Message);
                                }
                            }
                        }
                    }

                    // Позиционная скидка
                    if (obneDexInfo.Type is null)
                    {
                        // Tried only when neither the plain discount nor a gift discount type
                        // applied.
                        if (value.Order.AddDiscount(Extension.Consts.NameDiscounts[3], value.OperationService))
                        {
                            obneDexInfo.Type = PerfomanceType.DiscountPosition;
                        }
                    }

                    // Stored under the key "ObneDexPlugin" even when Type is still null, that is,
                    // when none of the three steps applied.
                    value.Order.TrySetExternalData("ObneDexPlugin", obneDexInfo, value.OperationService);

                    // Отправка информации о открытии счета по гостю
                    PluginContext.ObneDexPreference.AddToQueue(value.Order.Id, null, obneDexInfo.PremiumStatus.Guid);

                    // Информируем о том, что преференция успешно добавлена
                    _notification.ShowPreferenceNotify(new ObneDexNotification()
                    {
                        IsSuccess = true,
                        Message = "Преференция применена"
                    });
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed, and the success popup is not shown.
                    Log.Error(ex, "При добавлении информации о госте произошел сбой: {0}", ex.Message);
                }
            }
        }
    }
}
