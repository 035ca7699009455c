using System;

namespace Plugin.ObneDex.App.Models
{
    /// <summary>
    /// Информация о дочерних счетах
    /// </summary>
    public class ObneDexSendOrderStatusChildOrders
    {
        /// <summary>
        /// Идентификатор дочернего заказа
        /// </summary>
        public Guid ChildOrderId { get; set; }

        /// <summary>
        /// Статус оплаты
        /// </summary>
        public bool IsOrderBill { get; set; }

        /// <summary>
        /// Время печати счета
        /// </summary>
        public DateTime? BillTime { get; set; }

        /// <summary>
        /// Идентификатор родительского заказа
        /// </summary>
        public Guid ParentOrderId { get; set; }
    }
}
