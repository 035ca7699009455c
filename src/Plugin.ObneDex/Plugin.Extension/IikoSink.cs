/*
 * Serilog sink that forwards each rendered event to iikoFront's plugin log, mapping Serilog levels
 * onto the log's four methods. IikoSinkExtensions lets a logger configuration add the sink with
 * WriteTo.IikoSink().
 */
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Extension
{
    /// <summary>
    /// Запись событий Serilog в лог iikoFront
    /// </summary>
    public sealed class IikoSink : ILogEventSink
    {
        public void Emit(LogEvent logEvent)
        {
            // The log is fetched for each event, so the sink always writes to whatever log the
            // host has set at that moment.
            var log = Resto.Front.Api.PluginContext.Log;
            var message = logEvent.RenderMessage();
            // Verbose and Debug both go to Debug. Error, Fatal and any other level go to Error,
            // the only method that receives the exception.
            switch (logEvent.Level)
            {
                case LogEventLevel.Verbose:
                case LogEventLevel.Debug:
                    log.Debug(message);
                    break;
                case LogEventLevel.Information:
                    log.Info(message);
                    break;
                case LogEventLevel.Warning:
                    log.Warn(message);
                    break;
                default:
                    log.Error(message, logEvent.Exception);
                    break;
            }
        }
    }

    public static class IikoSinkExtensions
    {
        public static LoggerConfiguration IikoSink(this LoggerSinkConfiguration configuration) => configuration.Sink(new IikoSink());
    }
}
