// Stand-in for Sentry.Serilog (not served here): options and a Serilog sink that hand events to the served Sentry SDK.
using System;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;
        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;
    }

    public sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            _options = options;
            // This stub always initializes the SDK when the sink is built, whereas Sentry.Serilog
            // initializes it only when a DSN is set.
            _sdk = SentrySdk.Init(options);
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            if (logEvent.Level >= _options.MinimumEventLevel)
            {
                var sentryEvent = new SentryEvent(logEvent.Exception)
                {
                    Message = message,
                    Level = ToSentryLevel(logEvent.Level)
                };
                foreach (var property in logEvent.Properties)
                    sentryEvent.SetExtra(property.Key, property.Value.ToString());
                SentrySdk.CaptureEvent(sentryEvent);
            }
            else if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
            {
                // Fatal becomes an Error breadcrumb here, whereas the library maps it to Critical.
                SentrySdk.AddBreadcrumb(message, level: logEvent.Level >= LogEventLevel.Error ? BreadcrumbLevel.Error
                    : logEvent.Level == LogEventLevel.Warning ? BreadcrumbLevel.Warning
                    : logEvent.Level == LogEventLevel.Information ? BreadcrumbLevel.Info
                    : BreadcrumbLevel.Debug);
            }
        }

        private static SentryLevel ToSentryLevel(LogEventLevel level) =>
            level >= LogEventLevel.Fatal ? SentryLevel.Fatal
            : level >= LogEventLevel.Error ? SentryLevel.Error
            : level >= LogEventLevel.Warning ? SentryLevel.Warning
            : level >= LogEventLevel.Information ? SentryLevel.Info
            : SentryLevel.Debug;

        public void Dispose() => _sdk.Dispose();
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration, Action<global::Sentry.Serilog.SentrySerilogOptions> configureOptions)
        {
            var options = new global::Sentry.Serilog.SentrySerilogOptions();
            configureOptions(options);
            return loggerConfiguration.Sink(new global::Sentry.Serilog.SentrySink(options));
        }
    }
}
