using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Plugin.ObneDex;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using Serilog.Events;
using Plugin.Extension;
using Sentry.Serilog;
using LoggerConfiguration = Serilog.LoggerConfiguration;
using PluginContext = Resto.Front.Api.PluginContext;

namespace Plugin
{
    /// <summary>
    ///     Этот атрибут определяет код модуля лицензии плагина.
    ///     Если вы выкладыватете ваш плагин, используя Assembly Catalog, то обязательно определяйте этот атрибут и указывайте код вашего модуля.
    ///     Если вы выкладыватете ваш плагин, используя Directory Catalog, код модуля будет определен автоматически.
    ///     Более подробнуя узнать об этом можно в соответствуюишх разделах документации.
    /// </summary>
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        private readonly Stack<IDisposable> subscriptions;

        /// <summary>
        ///     Этот конструктов будет вызван при создании плагина.
        ///     Вам необходимо подписаться на события и инициализировать ресурсы, используемые плагином.
        ///     Этот конструктор будет вызван во время инициализации AssemblyCatalog или execution of Resto.Front.exe -plugin-path= ... в каталоге.
        /// </summary>
        public EntryPoint()
        {
            // Disposed in reverse order of registration, so later subscriptions are released
            // before the ones they may depend on.
            subscriptions = new Stack<IDisposable>();
            // Any failure here is logged through the host log and leaves the plugin constructed
            // but with the remaining steps skipped.
            try
            {
                // Must run first: it sets the static Serilog logger that the steps below and the
                // start line write to.
                InitializeComponents();
                ViewSession.Initialize();
                global::Plugin.ObneDex.Plugin.Run(subscriptions);
                
                // Warning level is the minimum event level for Sentry, so this start line is sent
                // as a Sentry event, not just a breadcrumb.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", "iiko-obnedex", "0.3.3", "dev");
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            
            global::Plugin.ObneDex.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            var configuration = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", "iiko-obnedex")
                .Enrich.WithProperty("SourceName", "plugin")
                .Enrich.WithProperty("ReleaseVersion", "0.3.3")
                .Enrich.WithProperty("ReleaseType", "dev")
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = "https://YOUR_SENTRY_KEY@sentry.example/YOUR_PROJECT_ID";
                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 300;
                    item.Environment = "dev";
                    item.Release = "0.3.3";
                    // Information and above become breadcrumbs; Warning and above are sent as
                    // events.
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", "iiko-obnedex");
                    item.DefaultTags.Add("SourceName", "plugin");
                    item.DefaultTags.Add("ReleaseVersion", "0.3.3");
                    item.DefaultTags.Add("ReleaseType", "dev");
                    
                    // Queries the host terminal and restaurant; if that throws, no logger is
                    // created and the constructor's catch handles it.
                    AddIikoTags(item);
                }).WriteTo.IikoSink();
            
            Log.Logger = configuration.CreateLogger();
        }

        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var hostTerminal = PluginContext.Operations.GetHostTerminal();

            item.DefaultTags.Add("TerminalId", hostTerminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", hostTerminal.Name);

            var restaurant =  PluginContext.Operations.GetHostRestaurant();
            
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        /// <summary>
        ///     Реализуйте IDisposable, вам необходимо отписаться от событий и выгрузить ресурсы, используемые плагином.
        /// </summary>
        public void Dispose()
        {
            // Stop runs before the subscriptions are released.
            try
            {
                global::Plugin.ObneDex.Plugin.Stop();
            }
            catch (InvalidComObjectException)
            {
                //nothing to do
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Pop removes the item before Dispose runs, so a throwing Dispose cannot stall the
            // loop, and one failure does not block the rest.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                    //nothing to do
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            
            // After this, Serilog output stops, so the final message goes through the host log.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
