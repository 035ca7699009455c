/*
 * Contract for cashier dialogs: a yes/no confirmation of a location address, and a notice about a
 * preference result.
 */
using Plugin.ObneDex.App.Models;

namespace Plugin.ObneDex.App.Interfaces
{
    /// <summary>
    /// Оповещения кассира
    /// </summary>
    public interface IObneDexNotificationService
    {
        bool ShowConfirmConfigDialog(string address);

        void ShowPreferenceNotify(ObneDexNotification value);
    }
}
