/*
 * Window where the cashier edits the ObneDex server, authorization token and location id. Save
 * checks the values by asking the server for the location through a new PremiumClient, shows the
 * returned address for the cashier to confirm, and then saves. The window closes only after a
 * successful save; every other outcome except the cashier's refusal shows the reason in a popup.
 */
using System;
using System.Net;
using System.Windows;
using Clients.ObneDex.Clients;
using Clients.ObneDex.Models;
using Ninject;
using Plugin.ObneDex.App.Interfaces;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.ObneDex.App.Wpf.View
{
    /// <summary>
    /// Настройки подключения к ObneDex
    /// </summary>
    public partial class ConfigurationView : Window
    {
        private readonly IViewManager _viewManager;

        public ConfigurationView(IViewManager viewManager)
        {
            InitializeComponent();
            _viewManager = viewManager;
            // The fields start from the stored config.
            var config = PluginContext.Configuration.GetObmenoConfig();
            Server.Text = config.Server;
            AuthorizationToken.Text = config.AuthorizationToken;
            LocationId.Text = config.LocationId;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The entered values are trimmed, so stray spaces reach neither the server nor the
            // saved config.
            var config = new ObmenoConfig
            {
                Server = Server.Text.Trim(),
                AuthorizationToken = AuthorizationToken.Text.Trim(),
                LocationId = LocationId.Text.Trim()
            };
            string error;
            try
            {
                // A one-off client built from the unsaved values, so the check uses the new
                // settings rather than the IPremiumClient bound at startup.
                var location = new PremiumClient(config, PluginContext.AppCache).GetLocationData(config.LocationId);
                // A non-OK status and an empty body both count as "location not found".
                if (location.StatusCode != HttpStatusCode.OK || location.Data == null)
                {
                    error = "Локация ObneDex не найдена. Проверьте настройки";
                }
                else if (!PluginContext.Kernel.Get<IObneDexNotificationService>().ShowConfirmConfigDialog(location.Data.Address))
                {
                    // The cashier rejected the address: the window stays open and no popup is
                    // shown.
                    return;
                }
                else if (PluginContext.Configuration.Save(config))
                {
                    Close();
                    return;
                }
                else
                {
                    error = "Не удалось сохранить настройки ObneDex";
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "При проверке настроек ObneDex произошел сбой: {0}", ex.Message);
                // Any exception, such as an unreachable server, shows its own message in the
                // popup.
                error = ex.Message;
            }

            _viewManager.ShowOkPopup("ObneDex", error);
        }
    }
}
