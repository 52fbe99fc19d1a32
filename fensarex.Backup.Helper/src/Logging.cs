/*
 * Static logging facade in which each level-named method funnels into write. write formats the
 * message and sends it either to the Enterprise Library static Logger set up by
 * loggingConfiguration or, when a custom file path has been set, to CustomLogger writing to that
 * path. The path lives in one static field set through LogFilePath. Its setter disposes the custom
 * writer so the next write rebuilds it for the new path. The configuration section is read once
 * and cached, and is used only for the path lookups.
 */
using System;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace fensarex.Backup.Helper
{
    public class Logging
    {
        /// <summary>
        /// Returns the custom path when one is set. Otherwise it returns the FileName of the first
        /// configured listener if that is a rolling flat-file listener, and an empty string in
        /// every other case.
        /// </summary>
        public static string LogFilePath
        {
            get
            {
                string logPath = string.Empty;

                if (string.IsNullOrWhiteSpace(logFileNameAndPath))
                {
                    TraceListenerDataCollection listeners = loggingSettings != null ? loggingSettings.TraceListeners : null;
                    if ((listeners != null) && (listeners.Count > 0))
                    {
                        RollingFlatFileTraceListenerData listenerData = (listeners.Get(0)) as RollingFlatFileTraceListenerData;
                        if (listenerData != null)
                        {
                            logPath = listenerData.FileName;
                        }
                    }
                }
                else
                {
                    logPath = logFileNameAndPath;
                }

                return logPath;
            }

            // Setting a non-blank path routes later writes to a custom logger for that path; setting
            // null or whitespace returns them to the configured Enterprise Library logger.
            set
            {
                // CustomLogger.Write never checks the path its writer was built with, so the old
                // writer must go before the new path takes effect.
                CustomLogger.Dispose();
                logFileNameAndPath = value;
            }
        }

        /// <summary>
        /// Same lookup as LogFilePath, reduced to its directory: "logs\app.log" gives "logs". A
        /// bare file name gives an empty string, and a path that GetDirectoryName rejects also
        /// yields an empty string.
        /// </summary>
        public static string LogPath
        {
            get
            {
                string logPath = string.Empty;

                if (string.IsNullOrWhiteSpace(logFileNameAndPath))
                {
                    TraceListenerDataCollection listeners = loggingSettings != null ? loggingSettings.TraceListeners : null;
                    if ((listeners != null) && (listeners.Count > 0))
                    {
                        RollingFlatFileTraceListenerData listenerData = (listeners.Get(0)) as RollingFlatFileTraceListenerData;
                        if (listenerData != null)
                        {
                            logPath = listenerData.FileName;
                        }
                    }
                }
                else
                {
                    logPath = logFileNameAndPath;
                }

                if (!string.IsNullOrWhiteSpace(logPath))
                {
                    try
                    {
                        logPath = System.IO.Path.GetDirectoryName(logPath);
                    }
                    catch
                    {
                        logPath = string.Empty;
                    }
                }

                return logPath;
            }
        }

        /// <summary>
        /// Passing null binds to the params array itself, so write skips string.Format and any
        /// braces in the message are kept literally.
        /// </summary>
        public static void WriteCritical(string message)
        {
            WriteCritical(message, null);
        }

        /// <summary>
        /// With arguments, the message is a composite format string. A format error is caught in
        /// write and the entry is dropped.
        /// </summary>
        public static void WriteCritical(string message, params object[] arg0)
        {
            // Write Critical
            write(LogLevel.Critical, message, arg0);
        }

        public static void WriteDebug(string message)
        {
            WriteDebug(message, null);
        }

        public static void WriteDebug(string message, params object[] arg0)
        {
            // Write Debug
            write(LogLevel.Debug, message, arg0);
        }

        public static void WriteError(string message)
        {
            WriteError(message, null);
        }

        public static void WriteError(string message, params object[] arg0)
        {
            // Write Error
            write(LogLevel.Error, message, arg0);
        }

        public static void WriteInformation(string message)
        {
            WriteInformation(message, null);
        }

        public static void WriteInformation(string message, params object[] arg0)
        {
            // Write Information
            write(LogLevel.Information, message, arg0);
        }

        public static void WriteVerbose(string message)
        {
            WriteVerbose(message, null);
        }

        public static void WriteVerbose(string message, params object[] arg0)
        {
            // Write Verbose
            write(LogLevel.Verbose, message, arg0);
        }

        public static void WriteWarning(string message)
        {
            WriteWarning(message, null);
        }

        public static void WriteWarning(string message, params object[] arg0)
        {
            // Write Warning
            write(LogLevel.Warning, message, arg0);
        }

        /// <summary>
        /// Never throws. Every failure ends in the outer catch, which prints only when a debugger
        /// is attached.
        /// </summary>
        private static void write(LogLevel level, string message, params object[] arg0)
        {
            try
            {
                // Null comes only from the one-argument overloads. An empty array still runs
                // Format, so stray braces then throw.
                if (arg0 != null)
                {
                    message = string.Format(message, arg0);
                }

                // A blank path selects the configured logger. Disposing here ensures no custom
                // writer stays open while the configured logger is in use.
                if (string.IsNullOrWhiteSpace(logFileNameAndPath))
                {
                    // Calls the Enterprise Library logger.
                    CustomLogger.Dispose();
                    // Entries here get an uppercase level prefix, as in "ERROR: disk full", and
                    // the level name "Error" as their category.
                    Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}: {1}", level.ToString().ToUpper(), message), level.ToString());
                }
                else
                {
                    // Calls the simple, Enterprise Library custom logger.
                    try
                    {
                        // Custom-path entries carry the level only as their category, without the
                        // text prefix.
                        CustomLogger.Write(logFileNameAndPath, message, level.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Covers any CustomLogger failure, including a writer that could not be
                        // built from the configuration. The entry then goes to the configured
                        // logger with the usual prefix.
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            Console.WriteLine("{0}\n{1}", ex.Message, ex.StackTrace);
                        }

                        // Calls Enterprise Library Logger.Write
                        Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}: {1}", level.ToString().ToUpper(), message), level.ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    Console.WriteLine("{0}\n{1}", ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Member names are used as they stand for category names and, uppercased, for message
        /// prefixes, so renaming one changes what is written.
        /// </summary>
        internal enum LogLevel
        {
            Critical,
            Error,
            Warning,
            Debug,
            Information,
            Verbose
        }

        /// <summary>
        /// Cached section. It stays null until a read succeeds, so a failed read is retried on each
        /// access.
        /// </summary>
        static private LoggingSettings curLoggingSettings;
        /// <summary>
        /// Blank means the configured logger is used. Otherwise it holds the file that CustomLogger
        /// writes to.
        /// </summary>
        static private string logFileNameAndPath;


        private static LoggingSettings loggingSettings
        {
            get
            {
                if (curLoggingSettings == null)
                {
                    try
                    {
                        // A missing section makes GetType throw on null, which the catch absorbs,
                        // leaving the cache empty. A section of another type is ignored.
                        if (ConfigurationManager.GetSection("loggingConfiguration").GetType() == typeof(LoggingSettings))
                        {
                            curLoggingSettings = (LoggingSettings)ConfigurationManager.GetSection("loggingConfiguration");
                        }
                    }
                    catch (Exception ex)
                    {
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            Console.WriteLine(string.Format("{0}\n{1}", ex.Message, ex.StackTrace));
                        }
                    }
                }

                return curLoggingSettings;
            }
        }
    }
}
