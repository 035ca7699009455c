using System;

namespace Plugin.ObneDex.App.Interfaces
{
    /// <summary>
    /// Очередь отправки истории покупок в ObneDex
    /// </summary>
    public interface IObneDexPreferenceService
    {
        /// <summary>
        /// childOrderId is optional. The parent order and ObneDex ids are required.
        /// </summary>
        void AddToQueue(Guid parentOrderId, Guid? childOrderId, Guid obneDexId);

        void Start();

        void Stop();
    }
}
