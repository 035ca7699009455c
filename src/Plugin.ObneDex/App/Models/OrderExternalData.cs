using Newtonsoft.Json;

namespace Plugin.ObneDex.App.Models
{
    /// <summary>
    /// Внешние данные заказа
    /// </summary>
    /// <typeparam name="T">Тип содержимого</typeparam>
    public class OrderExternalData<T>
    {
        /// <summary>
        /// Содержимое
        /// </summary>
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
