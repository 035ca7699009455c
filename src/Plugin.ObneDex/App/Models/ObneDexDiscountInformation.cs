using Clients.ObneDex.ResponceContent;
using Plugin.ObneDex.App.Helpers;
using System;

namespace Plugin.ObneDex.App.Models
{
    /// <summary>
    /// Информация о примененной преференции
    /// </summary>
    public class ObneDexDiscountInformation
    {
        /// <summary>
        /// Свойства статуса подписки
        /// </summary>
        public PremiumStatusProperties PremiumStatus { get; set; }

        /// <summary>
        /// Идентификатор родительского заказа
        /// </summary>
        public Guid ParentOrderId { get; set; }

        /// <summary>
        /// Тип преференции
        /// </summary>
        public PerfomanceType? Type { get; set; }
    }
}
