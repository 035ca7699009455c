using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using System;
using System.ComponentModel.DataAnnotations;

namespace Plugin.ObneDex.App.Models
{
    /// <summary>
    /// Модель добавления преференции
    /// </summary>
    public class AddedDiscountInformation
    {
        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        public Guid? UserId { get; set; }

        /// <summary>
        /// Код карты клиента
        /// </summary>
        public string UserNumber { get; set; }

        /// <summary>
        /// Заказ
        /// </summary>
        [Required]
        public IOrder Order { get; set; }

        /// <summary>
        /// Операционный сервис
        /// </summary>
        [Required]
        public IOperationService OperationService { get; set; }
    }
}
