/*
 * Queues orders that received an ObneDex preference and, when each queued order closes, reports
 * the purchase and its discount to ObneDex through IPremiumClient. AddToQueue keeps one state per
 * parent order, listing each child order (or the parent itself) once. Start subscribes to
 * iikoFront order changes; OnOrderChanged records the bill time, sends the history on close, and
 * drops the parent's state once every listed order has closed. Start must run before the orders
 * change, or their closing is not seen; Stop ends the subscription.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Clients.ObneDex.Enum;
using Clients.ObneDex.Interfaces;
using Clients.ObneDex.Models;
using Plugin.ObneDex.App.Extensions.Order;
using Plugin.ObneDex.App.Helpers;
using Plugin.ObneDex.App.Interfaces;
using Plugin.ObneDex.App.Models;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.ObneDex.App.Services
{
    /// <summary>
    /// Очередь заказов с преференцией ObneDex: после оплаты заказа история покупки отправляется в ObneDex
    /// </summary>
    public class ObneDexPreferenceService : IObneDexPreferenceService
    {
        private readonly IPremiumClient _client;
        private readonly IConfigurationService _configurationService;
        /// <summary>
        /// Maps the parent order id to its send state. Each state object is guarded by locking on
        /// itself, and the concurrent dictionary lets entries be added and removed while the
        /// handler iterates over Values.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ObneDexSendOrderStatus> _queue = new ConcurrentDictionary<Guid, ObneDexSendOrderStatus>();
        private IDisposable _subscription;

        public ObneDexPreferenceService(IPremiumClient client, IConfigurationService configurationService)
        {
            _client = client;
            _configurationService = configurationService;
        }

        public void AddToQueue(Guid parentOrderId, Guid? childOrderId, Guid obneDexId)
        {
            var status = _queue.GetOrAdd(parentOrderId, id => new ObneDexSendOrderStatus
            {
                ParentOrder = id,
                ChildOrders = new List<ObneDexSendOrderStatusChildOrders>()
            });
            // Each call overwrites the ObneDex id, so the last call for a parent decides which
            // guest the history is sent for.
            status.ObneDexId = obneDexId;
            status.IsSendPreference = true;
            // Without a child id, the parent itself is the order to watch. For example,
            // AddToQueue(P, null, G) tracks P, while AddToQueue(P, C, G) tracks C under P.
            var orderId = childOrderId ?? parentOrderId;
            lock (status)
            {
                // Adding the same order twice still leaves a single entry.
                if (status.ChildOrders.All(q => q.ChildOrderId != orderId))
                    status.ChildOrders.Add(new ObneDexSendOrderStatusChildOrders { ChildOrderId = orderId, ParentOrderId = parentOrderId });
            }
        }

        public void Start()
        {
            _subscription = Resto.Front.Api.PluginContext.Notifications.OrderChanged.Subscribe(e => OnOrderChanged(e.Entity));
        }

        public void Stop() => _subscription?.Dispose();

        private void OnOrderChanged(IOrder order)
        {
            // Every queued parent is scanned, because the changed order may be listed under any of
            // them.
            foreach (var status in _queue.Values)
            {
                lock (status)
                {
                    // Only entries not yet closed match, so a repeated Closed notification for the
                    // same order sends nothing more.
                    var child = status.ChildOrders.FirstOrDefault(q => q.ChildOrderId == order.Id && !q.IsOrderBill);
                    if (child == null)
                        continue;
                    // The bill time is captured while the order is at Bill and later used as the
                    // history date. If the order goes straight to Closed it stays null, and Send
                    // falls back to the close time.
                    if (order.Status == OrderStatus.Bill)
                        child.BillTime = order.BillTime;
                    if (order.Status != OrderStatus.Closed)
                        continue;
                    child.IsOrderBill = true;
                    if (status.IsSendPreference)
                        Send(status, child, order);
                    // The parent's state is removed only after all of its listed orders have
                    // closed. A later AddToQueue for the same parent then starts a fresh state.
                    if (status.ChildOrders.All(q => q.IsOrderBill))
                        _queue.TryRemove(status.ParentOrder, out _);
                }
            }
        }

        private void Send(ObneDexSendOrderStatus status, ObneDexSendOrderStatusChildOrders child, IOrder order)
        {
            try
            {
                var info = order.GetExternalData<ObneDexDiscountInformation>("ObneDexPlugin", PluginContext.Operations);
                // For example, FullSum 1000 and ResultSum 850 give Size 150 and Percent 15. A zero
                // FullSum gives Percent 0 instead of dividing by zero.
                var discountSum = order.FullSum - order.ResultSum;
                var preference = new Preference
                {
                    Type = info?.Type == PerfomanceType.Gift ? PreferenceType.Gift : PreferenceType.Discount,
                    Size = discountSum,
                    Percent = order.FullSum == 0 ? 0 : Math.Round(discountSum / order.FullSum * 100, 2)
                };
                // The location is read from the current config on every send. The date is the bill
                // time, else the close time, else the current local time.
                var response = _client.SetHistoryItem((Guid)status.ObneDexId, _configurationService.GetObmenoConfig().LocationId,
                    order.Id, child.BillTime ?? order.CloseTime ?? DateTime.Now, new[] { preference });
                Log.Information("Отправка истории покупки по заказу {OrderNumber} в ObneDex: {StatusCode}", order.Number, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Failures are only logged. The child stays marked as closed, so nothing resends
                // it.
                Log.Error(ex, "При отправке истории покупки по заказу {0} произошел сбой: {1}", order.Number, ex.Message);
            }
        }
    }
}
