/*
 * Extension methods that change or read an iikoFront order through IOperationService. Each write
 * opens an edit session, makes one change and submits it with the plugin's credentials; any
 * exception is logged and reported as false. External data is stored as JSON inside an
 * OrderExternalData<T> wrapper, so GetExternalData must be called with the same key and type that
 * TrySetExternalData used.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Plugin.ObneDex.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.ObneDex.App.Extensions.Order
{
    public static class OrderExtensions
    {
        /// <summary>
        /// Добавление к заказу активной скидки с указанным наименованием
        /// </summary>
        /// <returns>Скидка есть в заказе</returns>
        public static bool AddDiscount(this IOrder order, string name, IOperationService operationService)
        {
            var discountType = operationService.GetDiscountTypes()
                .FirstOrDefault(q => q.IsActive && string.Equals(q.Name, name, StringComparison.OrdinalIgnoreCase));
            // If no active discount type has this name (case is ignored, so "obnedex скидка"
            // matches "ObneDex скидка"), the order is left untouched.
            if (discountType == null)
                return false;
            try
            {
                var session = operationService.CreateEditSession();
                session.AddDiscount(discountType, order);
                operationService.SubmitChanges(PluginContext.Credentials, session);
                // The order is read again after the submit, so true means the discount is really
                // on the saved order, not just that no exception was thrown.
                return operationService.GetOrderById(order.Id).Discounts.Any(q => q.DiscountType.Id == discountType.Id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "При добавлении скидки {0} к заказу {1} произошел сбой: {2}", name, order.Number, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Сохранение внешних данных заказа
        /// </summary>
        public static bool TrySetExternalData<T>(this IOrder order, string key, T data, IOperationService operationService)
        {
            try
            {
                var session = operationService.CreateEditSession();
                // The data is wrapped in OrderExternalData<T> before it is serialized;
                // GetExternalData unwraps the same wrapper.
                session.AddOrderExternalData(key, new OrderExternalData<T> { Data = data }.ToJson(), order);
                operationService.SubmitChanges(PluginContext.Credentials, session);
                // True only means SubmitChanges did not throw.
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "При сохранении данных {0} заказа {1} произошел сбой: {2}", key, order.Number, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Чтение внешних данных заказа
        /// </summary>
        public static T GetExternalData<T>(this IOrder order, string key, IOperationService operationService)
        {
            var json = operationService.TryGetOrderExternalDataByKey(order, key);
            // A missing key gives default(T), for example null for a class. Malformed JSON throws
            // to the caller, since nothing here catches it.
            return json == null ? default : JsonConvert.DeserializeObject<OrderExternalData<T>>(json).Data;
        }
    }
}
