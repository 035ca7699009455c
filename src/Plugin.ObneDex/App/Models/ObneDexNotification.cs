namespace Plugin.ObneDex.App.Models
{
    /// <summary>
    /// Информация об оповещении
    /// </summary>
    public class ObneDexNotification
    {
        /// <summary>
        /// Статус запроса
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Сообщение, которое содержит привилегии
        /// </summary>
        public string Message { get; set; }
    }
}
