/*
 * Shows ObneDex dialogs on the WPF UI thread through Dispatcher.Invoke, which blocks the calling
 * thread until the dialog closes, so a caller on a background thread waits for the user.
 */
using Newtonsoft.Json;
using Plugin.ObneDex.App.Extensions;
using Plugin.ObneDex.App.Interfaces;
using Plugin.ObneDex.App.Models;
using Plugin.ObneDex.App.Wpf.View;
using Serilog;
using System.Windows;

namespace Plugin.ObneDex.App.Services
{
    public class ObneDexNotificationService : IObneDexNotificationService
    {
        public bool ShowConfirmConfigDialog(string address)
        {
            // Captured by the lambda; it stays false unless the user picks Yes.
            var result = false;
            Application.Current.Dispatcher.Invoke(() =>
            {
                result = MessageBox.Show($"Адрес локации ObneDex: {address}. Сохранить настройки?", "ObneDex",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            });

            return result;
        }

        public void ShowPreferenceNotify(ObneDexNotification value)
        {
            // Writes the notification to the log as indented JSON before the modal popup is shown.
            Log.Information(value.ToJson(Formatting.Indented));
            Application.Current.Dispatcher.Invoke(() =>
            {
                var view = new PopUpPrivilegeAvailebleView(value);
                view.ShowDialog();
            });
        }
    }
}
