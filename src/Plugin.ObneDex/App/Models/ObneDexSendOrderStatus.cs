using System;
using System.Collections.Generic;

namespace Plugin.ObneDex.App.Models
{
    /// <summary>
    /// Модель информации о статусе заказа для отправки в ObneDex
    /// </summary>
    public class ObneDexSendOrderStatus
    {
        /// <summary>
        /// Идентификатор родительского заказа
        /// </summary>
        public Guid ParentOrder { get; set; }

        /// <summary>
        /// Идентификатор ObneDex
        /// </summary>
        public Guid? ObneDexId { get; set; }

        /// <summary>
        /// Информация о дочерних счетах
        /// </summary>
        public List<ObneDexSendOrderStatusChildOrders> ChildOrders { get; set; }

        /// <summary>
        /// Необходимость отправлять информацию о счете
        /// </summary>
        public bool IsSendPreference { get; set; } = false;
    }
}
