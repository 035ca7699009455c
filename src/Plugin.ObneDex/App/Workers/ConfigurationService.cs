/*
 * Keeps the plugin's ObmenoConfig in the shared LazyCache and in storage, and tells subscribers
 * when it changes. GetObmenoConfig calls ObmenoConfigHelper.Load only when the cache has no live
 * entry, and each entry expires 30 minutes after it is stored. Save writes to storage first, then
 * replaces the cached entry, then pushes the new config through ObmenoConfigObserver.
 */
using System;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Windows;
using LazyCache;
using Plugin.ObneDex.App.Helpers;
using Plugin.ObneDex.App.Interfaces;
using Plugin.ObneDex.App.Wpf.View;
using Clients.ObneDex.Interfaces;
using Clients.ObneDex.Models;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.ObneDex.App.Workers
{
    public class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Save pushes each saved config here; being a plain Subject, it gives a late subscriber no
        /// earlier value.
        /// </summary>
        public ISubject<IObmenoConfig> ObmenoConfigObserver { get; set; } = new Subject<IObmenoConfig>();

        public IObmenoConfig GetObmenoConfig()
        {
            return PluginContext.AppCache.GetOrAdd(nameof(ObmenoConfig), ObmenoConfigHelper.Load,
                DateTimeOffset.Now.AddMinutes(30));
        }

        public bool Save(ObmenoConfig config)
        {
            try
            {
                ObmenoConfigHelper.Save(config);
                // Overwriting the entry makes the next GetObmenoConfig return this object without
                // reloading. It runs only after the write succeeded, so a failed save leaves the
                // cache and subscribers untouched.
                PluginContext.AppCache.Add(nameof(ObmenoConfig), config, DateTimeOffset.Now.AddMinutes(30));
                ObmenoConfigObserver.OnNext(config);
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "При сохранении настроек ObneDex произошел сбой: {0}", e.Message);
                return false;
            }
        }

        public void ShowConfiguration(IViewManager viewManager)
        {
            // Runs on the WPF UI thread, and because ShowDialog is modal, the caller stays blocked
            // until the window closes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var view = new ConfigurationView(viewManager);
                view.ShowDialog();
                Trace.WriteLine($"[{DateTimeOffset.Now}] close config window");
            });
        }
    }
}
