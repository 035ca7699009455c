/*
 * Checks the plugin's configuration service on the configs folder of the in-memory host. With no
 * config file, it serves and writes the defaults. Save writes the file, passes the very same
 * instance to observers and makes it the current config.
 */
using System;
using System.IO;
using Clients.ObneDex.Interfaces;
using Clients.ObneDex.Models;
using Plugin.ObneDex.App.Extensions;
using Xunit;
using PluginContext = Plugin.ObneDex.PluginContext;

namespace Plugin.Tests
{
    public class ConfigurationServiceTests : PluginTest
    {
        private string ConfigFile => Path.Combine(ConfigsDirectory, "obmeno_config.xml");

        [Fact]
        public void EmptyConfigsFolderGetsTheDefaults()
        {
            // Removes the config the base fixture wrote, so Initialize finds an empty folder.
            File.Delete(ConfigFile);
            PluginContext.Initialize();

            var config = PluginContext.Configuration.GetObmenoConfig();

            Assert.Equal(ObmenoConfig.Default.Server, config.Server);
            Assert.Equal(string.Empty, config.LocationId);
            // Reading the file back shows the defaults were written to disk, not only returned.
            Assert.Equal(ObmenoConfig.Default.Server, File.ReadAllText(ConfigFile).FromXml<ObmenoConfig>().Server);
        }

        [Fact]
        public void SaveWritesTheFileAndNotifiesObservers()
        {
            PluginContext.Initialize();
            IObmenoConfig observed = null;
            PluginContext.Configuration.ObmenoConfigObserver.Subscribe(c => observed = c);
            var saved = new ObmenoConfig { Server = "http://127.0.0.1:1/", AuthorizationToken = "token", LocationId = "loc-2" };

            Assert.True(PluginContext.Configuration.Save(saved));

            Assert.Equal("loc-2", File.ReadAllText(ConfigFile).FromXml<ObmenoConfig>().LocationId);
            Assert.Same(saved, observed);
            Assert.Same(saved, PluginContext.Configuration.GetObmenoConfig());
        }
    }
}
