using Plugin.ObneDex.App.Models;

namespace Plugin.ObneDex.App.Interfaces
{
    /// <summary>
    /// Применение преференций ObneDex к заказу
    /// </summary>
    public interface IObneDexHelper
    {
        /// <summary>
        /// Order and OperationService in value are marked Required.
        /// </summary>
        void AddPreference(AddedDiscountInformation value);
    }
}
