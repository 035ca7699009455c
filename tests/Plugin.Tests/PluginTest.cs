using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Clients.ObneDex.Models;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using ObneDex.Api;
using Plugin.ObneDex.App.Extensions;
using Resto.Front.Api.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    /// <summary>
    /// ObneDex API stand-in on a free port with the clients of its data.json, the configuration pointing at it in the configs folder of the in-memory iikoFront host
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        protected static readonly Guid ActiveClient = Guid.Parse("0b7e1d2c-3f4a-4b5c-8d9e-0f1a2b3c4d5e");
        protected static readonly Guid InactiveClient = Guid.Parse("9a8b7c6d-5e4f-4a3b-9c2d-1e0f9a8b7c6d");

        protected readonly ObneDexServer Api;
        protected readonly ObmenoConfig Config;
        protected readonly string ConfigsDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        protected readonly InMemoryHost Host;

        protected PluginTest()
        {
            // Port 0 makes the system pick a free port, and the listener is stopped again so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Api = new ObneDexServer(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")), port);
            Api.Start();
            Config = new ObmenoConfig { Server = $"http://127.0.0.1:{port}/", AuthorizationToken = "test-basic-token", LocationId = "loc-1" };
            // Written before the host starts, so it is in place before any test initializes the
            // plugin.
            File.WriteAllText(Path.Combine(ConfigsDirectory, "obmeno_config.xml"), Config.ToXml());
            Host = new InMemoryHost(ConfigsDirectory);
            Host.Start();
        }

        /// <summary>A cache of its own: CachingService() shares one across instances</summary>
        protected static IAppCache NewCache() => new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())));

        public void Dispose()
        {
            Api.Dispose();
            Directory.Delete(ConfigsDirectory, true);
        }
    }
}
