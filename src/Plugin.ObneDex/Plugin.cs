/*
 * Starts and stops the plugin's features. Run pushes the menu button, the order-screen button and
 * the payment systems onto the caller's stack of disposables, then starts the preference queue.
 * Stop halts the queue and the diagnostics.
 */
using System;
using System.Collections.Generic;
using Ninject;
using Plugin.ObneDex.App.Handlers.IikoIntegration;
using Plugin.ObneDex.App.Interfaces;
using Plugin.ObneDex.App.Processors;

namespace Plugin.ObneDex
{
    /// <summary>
    /// Запуск и остановка плагина ObneDex
    /// </summary>
    public static class Plugin
    {
        public static void Run(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new AddButtonToMenuPlugins());
            subscriptions.Push(new AddButtonToEditOrderScreen());
            // Register may return null; a null result is skipped, so the stack holds only real
            // registrations.
            foreach (var paymentSystem in new[] { ObneDexDiscountPaymentProcessor.Register(), ObneDexGiftPaymentProcessor.Register() })
            {
                if (paymentSystem != null)
                    subscriptions.Push(paymentSystem);
            }
            PluginContext.ObneDexPreference.Start();
        }

        public static void Stop()
        {
            PluginContext.ObneDexPreference.Stop();
            PluginContext.Kernel.Get<IDiagnosticService>().Stop();
        }
    }
}
