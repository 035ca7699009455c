/*
 * Contract for reading, saving and showing the plugin's ObneDex connection settings, with an Rx
 * subject that is both an observer and an observable of the settings.
 */
using System.Reactive.Subjects;
using Clients.ObneDex.Interfaces;
using Clients.ObneDex.Models;
using Resto.Front.Api.UI;

namespace Plugin.ObneDex.App.Interfaces
{
    /// <summary>
    /// Сервис конфигурации плагина
    /// </summary>
    public interface IConfigurationService
    {
        ISubject<IObmenoConfig> ObmenoConfigObserver { get; set; }

        IObmenoConfig GetObmenoConfig();

        /// <summary>
        /// ConfigurationView closes only when this returns true.
        /// </summary>
        bool Save(ObmenoConfig config);

        void ShowConfiguration(IViewManager viewManager);
    }
}
