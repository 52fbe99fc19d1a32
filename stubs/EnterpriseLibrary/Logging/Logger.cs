// Stand-in for Enterprise Library logging (not served by NuGet): a small working replacement with
// only the members that fensarex.Backup.Helper calls, written from those calls.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Filters;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    /// <summary>
    /// Writes entries through the first listener and formatter of the section loggingConfiguration.
    /// </summary>
    public static class Logger
    {
        private static readonly object sync = new object();
        private static LogWriter writer;

        public static void Write(object message, string category)
        {
            lock (sync)
            {
                // Unlike Enterprise Library, every entry goes only to the first configured
                // listener: the category passed in selects no category source, and filters,
                // tracingEnabled and the not-processed and errors sources have no effect.
                if (writer == null)
                {
                    LoggingSettings settings = (LoggingSettings)ConfigurationManager.GetSection("loggingConfiguration");
                    RollingFlatFileTraceListenerData data = settings.TraceListeners.Get(0);
                    TraceListener listener = new RollingFlatFileTraceListener(data.FileName, data.Header, data.Footer,
                        new TextFormatter(settings.Formatters.Get(0).Template), data.RollSizeKB, data.TimeStampPattern,
                        data.RollFileExistsBehavior, data.RollInterval);
                    LogSource allEvents = new LogSource(settings.SpecialTraceSources.AllEventsTraceSource.Name,
                        new List<TraceListener> { listener }, settings.SpecialTraceSources.AllEventsTraceSource.DefaultLevel, true);
                    writer = new LogWriter(new ILogFilter[0], new Dictionary<string, LogSource> { { allEvents.Name, allEvents } },
                        allEvents, allEvents, allEvents, settings.DefaultCategory, settings.TracingEnabled,
                        settings.LogWarningWhenNoCategoriesMatch);
                }

                LogEntry entry = new LogEntry { Message = Convert.ToString(message) };
                entry.Categories.Add(category);
                writer.Write(entry);
            }
        }
    }

    /// <summary>
    /// One log message with its categories and the time it was made.
    /// </summary>
    public class LogEntry
    {
        public LogEntry()
        {
            Categories = new List<string>();
            // This stub stamps entries with local time, unlike Enterprise Library's LogEntry,
            // which uses DateTime.UtcNow.
            TimeStamp = DateTime.Now;
        }

        public ICollection<string> Categories { get; private set; }

        public string Message { get; set; }

        public DateTime TimeStamp { get; private set; }
    }

    /// <summary>
    /// A named set of listeners.
    /// </summary>
    public class LogSource
    {
        /// <summary>
        /// The level and autoFlush arguments are ignored here, so no entry is dropped by level and
        /// listeners are not flushed after a write, unlike Enterprise Library's LogSource.
        /// </summary>
        public LogSource(string name, IEnumerable<TraceListener> listeners, SourceLevels level, bool autoFlush)
        {
            Name = name;
            Listeners = new List<TraceListener>(listeners);
        }

        public string Name { get; private set; }

        internal List<TraceListener> Listeners { get; private set; }
    }

    /// <summary>
    /// Hands every entry to the listeners of the all-events source.
    /// </summary>
    public class LogWriter : IDisposable
    {
        private readonly LogSource allEventsSource;

        public LogWriter(ILogFilter[] filters, IDictionary<string, LogSource> traceSources, LogSource allEventsTraceSource,
            LogSource notProcessedTraceSource, LogSource errorsTraceSource, string defaultCategory, bool tracingEnabled,
            bool logWarningsWhenNoCategoriesMatch)
        {
            allEventsSource = allEventsTraceSource;
        }

        public void Write(LogEntry entry)
        {
            lock (allEventsSource)
            {
                foreach (TraceListener listener in allEventsSource.Listeners)
                {
                    listener.TraceData(null, allEventsSource.Name, TraceEventType.Information, 0, entry);
                }
            }
        }

        public void Dispose()
        {
            allEventsSource.Listeners.ForEach(l => l.Dispose());
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Filters
{
    public interface ILogFilter
    {
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    /// <summary>
    /// Fills the tokens {timestamp}, {category} and {message} of a template.
    /// </summary>
    public class TextFormatter
    {
        private readonly string template;

        public TextFormatter(string template)
        {
            this.template = template;
        }

        public string Format(LogEntry entry)
        {
            return template.Replace("{timestamp}", entry.TimeStamp.ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("{category}", string.Join(", ", entry.Categories))
                .Replace("{message}", entry.Message);
        }
    }
}
