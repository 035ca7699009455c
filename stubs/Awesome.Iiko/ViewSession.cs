// Stand-in for Awesome.Iiko (not served here): ViewSession runs the plugin's WPF Application on its own STA thread,
// so that Application.Current.Dispatcher serves the plugin's windows.
using System;
using System.Threading;
using System.Windows;
using Serilog;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        private static Action _shutdown;

        /// <summary>Starts the Application and returns once it runs or its thread has failed.</summary>
        public static void Initialize()
        {
            var started = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                try
                {
                    RunApplication(started);
                }
                catch (Exception e)
                {
                    Log.Error(e, "The plugin's WPF application failed: {ErrorMessage}", e.Message);
                }
                finally
                {
                    started.Set();
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            started.Wait();
        }

        private static void RunApplication(ManualResetEventSlim started)
        {
            var application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            _shutdown = () => application.Dispatcher.InvokeShutdown();
            application.Startup += (sender, e) => started.Set();
            application.Run();
        }

        public static void Shutdown() => _shutdown?.Invoke();
    }
}
