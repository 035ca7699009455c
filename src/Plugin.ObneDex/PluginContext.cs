/*
 * Holds the plugin's shared state: a Ninject kernel, an in-memory LazyCache, and shortcuts to
 * iikoFront services. Initialize must run before any member that goes through Kernel, since Kernel
 * is null until then. The configuration, diagnostic and preference services are singletons and the
 * client is a single constant, while the notification service and helper get a new instance on
 * each resolve.
 */
using Clients.ObneDex.Clients;
using Clients.ObneDex.Interfaces;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Ninject;
using Plugin.ObneDex.App.Interfaces;
using Plugin.ObneDex.App.Services;
using Plugin.ObneDex.App.Workers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

namespace Plugin.ObneDex
{
    /// <summary>
    /// Контекст плагина: сервисы iikoFront и зависимости плагина
    /// </summary>
    public static class PluginContext
    {
        public static IKernel Kernel { get; private set; }

        public static IAppCache AppCache { get; private set; }

        public static IOperationService Operations => Resto.Front.Api.PluginContext.Operations;

        public static IIntegrationService Integration => Resto.Front.Api.PluginContext.Integration;

        public static ILog IikoLogger => Resto.Front.Api.PluginContext.Log;

        /// <summary>
        /// The credentials are fetched again on every read, not cached.
        /// </summary>
        public static ICredentials Credentials => Operations.GetCredentials();

        /// <summary>
        /// Resolved from the kernel on every access; because of the singleton binding, every access
        /// returns the same instance.
        /// </summary>
        public static IConfigurationService Configuration => Kernel.Get<IConfigurationService>();

        public static IObneDexPreferenceService ObneDexPreference => Kernel.Get<IObneDexPreferenceService>();

        public static void Initialize()
        {
            AppCache = new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())));
            Kernel = new StandardKernel();
            Kernel.Bind<IConfigurationService>().To<ConfigurationService>().InSingletonScope();
            // Configuration is resolved here, so the IConfigurationService binding must come
            // first. The client is built once from the settings stored at startup, so settings
            // saved later do not reach this shared client.
            Kernel.Bind<IPremiumClient>().ToConstant(new PremiumClient(Configuration.GetObmenoConfig(), AppCache));
            Kernel.Bind<IObneDexNotificationService>().To<ObneDexNotificationService>();
            Kernel.Bind<IDiagnosticService>().To<DiagnosticService>().InSingletonScope();
            Kernel.Bind<IObneDexHelper>().To<ObneDexHelper>();
            Kernel.Bind<IObneDexPreferenceService>().To<ObneDexPreferenceService>().InSingletonScope();
        }
    }
}
