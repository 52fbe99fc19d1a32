/*
 * Writes log entries to a rolling file at a path the caller gives, reusing the header, footer,
 * formatter template and roll settings from the application's loggingConfiguration section. One
 * static LogWriter is shared by every call. Write builds it lazily through createLogger on first
 * use, and it keeps the path it was built with until Dispose clears it. A caller that changes the
 * path must call Dispose first, so the next Write rebuilds the writer for the new path.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Filters;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace fensarex.Backup.Helper
{
    internal static class CustomLogger
    {
        /// <summary>
        /// Shared writer. Null means none has been built yet or it was disposed. It also stays null
        /// when the configuration lacks the formatter or listener that createLogger needs.
        /// </summary>
        private static LogWriter writer;

        /// <summary>
        /// Exceptions from disposal are swallowed, so Logging can call this on each write without
        /// guarding it.
        /// </summary>
        public static void Dispose()
        {
            try
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }
            }
            catch { ;}
        }

        public static void Write(string logFileNameAndPath, string message, string category)
        {
            // createLogger leaves writer null when the settings don't fit, and writer.Write below
            // then throws. Logging.write catches that and falls back to the configured logger.
            if (writer == null)
            {
                createLogger(logFileNameAndPath);
            }

            LogEntry logEntry = new LogEntry();

            // The category is the level name supplied by Logging. The writer's single source
            // receives the entry whatever the category is.
            logEntry.Categories.Add(category);
            logEntry.Message = message;
            writer.Write(logEntry);
        }

        /// <summary>
        /// Reads the section again on every access, with no caching. A missing section, or one of
        /// another type, yields null. Exceptions are printed only when a debugger is attached.
        /// </summary>
        private static LoggingSettings loggingSettings
        {
            get
            {
                LoggingSettings loggingSettings = null;

                try
                {
                    if ( (ConfigurationManager.GetSection("loggingConfiguration") != null ) &&
                        (ConfigurationManager.GetSection("loggingConfiguration").GetType() == typeof(LoggingSettings)) )
                    {
                        loggingSettings = (LoggingSettings)ConfigurationManager.GetSection("loggingConfiguration");
                    }
                }
                catch (Exception ex)
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        Console.WriteLine(string.Format("{0}\n{1}", ex.Message, ex.StackTrace));
                    }
                }

                return loggingSettings;
            }
        }

        /// <summary>
        /// Builds the writer only when the configuration exists, no writer is present and the path
        /// is not blank. Only the first configured formatter and the first listener are used. The
        /// formatter must be a text formatter with a non-blank template and the listener a rolling
        /// flat-file listener, otherwise nothing is built.
        /// </summary>
        private static void createLogger(string logFileAndPath)
        {
            if ((loggingSettings != null) &&
                (writer == null) &&
                (! string.IsNullOrWhiteSpace(logFileAndPath)))
            {
                TextFormatterData textFormatterData = loggingSettings.Formatters.Get(0) as TextFormatterData;
                if ((textFormatterData != null) && (!string.IsNullOrWhiteSpace(textFormatterData.Template)))
                {
                    TextFormatter logFormatter = new TextFormatter(textFormatterData.Template);
                    // Log Listeners
                    RollingFlatFileTraceListenerData listenerData = loggingSettings.TraceListeners.Get(0) as RollingFlatFileTraceListenerData;
                    if (listenerData != null)
                    {
                        // The listener takes its roll size, timestamp pattern, roll-exists
                        // behaviour and interval from the configuration, but writes to the given
                        // path instead of the configured file name.
                        RollingFlatFileTraceListener logListener = new RollingFlatFileTraceListener(
                            logFileAndPath,
                            listenerData.Header,
                            listenerData.Footer,
                            logFormatter,
                            listenerData.RollSizeKB,
                            listenerData.TimeStampPattern,
                            listenerData.RollFileExistsBehavior,
                            listenerData.RollInterval);

                        LogSource allEvents = new LogSource(loggingSettings.SpecialTraceSources.AllEventsTraceSource.Name,
                            new List<TraceListener>() { logListener },
                            loggingSettings.SpecialTraceSources.AllEventsTraceSource.DefaultLevel,
                            true);

                        // Only one source exists. It is passed in all three source positions of
                        // the writer, with no filters, so entries reach the one rolling-file
                        // listener whatever their category.
                        IDictionary<string, LogSource> traceSources = new Dictionary<string, LogSource>()
                        {
                            { allEvents.Name, allEvents },
                        };

                        // Create new logger
                        writer = new LogWriter(
                                  new ILogFilter[0],
                                  traceSources,
                                  allEvents,
                                  allEvents,
                                  allEvents,
                                  loggingSettings.DefaultCategory,
                                  loggingSettings.TracingEnabled,
                                  loggingSettings.LogWarningWhenNoCategoriesMatch);
                    }
                }
            }
        }

    }
}
