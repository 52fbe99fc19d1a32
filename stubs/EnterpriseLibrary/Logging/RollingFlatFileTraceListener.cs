// Stand-in for Enterprise Library's rolling flat file listener (not served by NuGet), written from
// the calls of fensarex.Backup.Helper.
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    public enum RollFileExistsBehavior
    {
        Overwrite,
        Increment
    }

    public enum RollInterval
    {
        None,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year,
        Midnight
    }

    /// <summary>
    /// Appends each formatted entry to its file; a file past rollSizeKB or past its interval is
    /// renamed to name.timestamp[.n].ext first. A relative file name is taken from the program's
    /// folder.
    /// </summary>
    public class RollingFlatFileTraceListener : TraceListener
    {
        private readonly string fileName;
        private readonly string header;
        private readonly string footer;
        private readonly TextFormatter formatter;
        private readonly long rollSizeBytes;
        private readonly string timeStampPattern;
        private readonly RollFileExistsBehavior rollFileExistsBehavior;
        private readonly RollInterval rollInterval;
        private StreamWriter writer;
        private DateTime nextRoll;

        public RollingFlatFileTraceListener(string fileName, string header, string footer, TextFormatter formatter,
            int rollSizeKB, string timeStampPattern, RollFileExistsBehavior rollFileExistsBehavior, RollInterval rollInterval)
        {
            this.fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            this.header = header;
            this.footer = footer;
            this.formatter = formatter;
            rollSizeBytes = rollSizeKB * 1024L;
            this.timeStampPattern = timeStampPattern;
            this.rollFileExistsBehavior = rollFileExistsBehavior;
            this.rollInterval = rollInterval;
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            LogEntry entry = data as LogEntry;
            // Any LogEntry goes through formatter without a null check, so a listener built with a
            // null formatter throws here. Enterprise Library's listener instead writes the entry's
            // own text when no formatter is set.
            string text = entry != null ? formatter.Format(entry) : Convert.ToString(data);

            rollIfDue(text.Length + Environment.NewLine.Length);
            if (!string.IsNullOrEmpty(header))
            {
                WriteLine(header);
            }

            WriteLine(text);
            if (!string.IsNullOrEmpty(footer))
            {
                WriteLine(footer);
            }
        }

        public override void Write(string message)
        {
            open().Write(message);
        }

        public override void WriteLine(string message)
        {
            open().WriteLine(message);
        }

        protected override void Dispose(bool disposing)
        {
            close();
            base.Dispose(disposing);
        }

        private StreamWriter open()
        {
            if (writer == null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                nextRoll = rollTime(File.Exists(fileName) ? File.GetLastWriteTime(fileName) : DateTime.Now);
                writer = new StreamWriter(new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)) { AutoFlush = true };
            }

            return writer;
        }

        private void close()
        {
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }
        }

        private void rollIfDue(int pendingLength)
        {
            long length = open().BaseStream.Length;
            bool bySize = rollSizeBytes > 0 && length + pendingLength > rollSizeBytes;
            if (length == 0 || (!bySize && !(rollInterval != RollInterval.None && DateTime.Now >= nextRoll)))
            {
                return;
            }

            close();
            string stem = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName)) + "." + DateTime.Now.ToString(timeStampPattern);
            string extension = Path.GetExtension(fileName);
            string target = stem + extension;
            if (rollFileExistsBehavior == RollFileExistsBehavior.Increment)
            {
                int number = 1;
                while (File.Exists(target = string.Format("{0}.{1}{2}", stem, number, extension)))
                {
                    number++;
                }
            }
            else if (File.Exists(target))
            {
                File.Delete(target);
            }

            File.Move(fileName, target);
        }

        private DateTime rollTime(DateTime from)
        {
            switch (rollInterval)
            {
                case RollInterval.Minute: return from.Date.AddHours(from.Hour).AddMinutes(from.Minute + 1);
                case RollInterval.Hour: return from.Date.AddHours(from.Hour + 1);
                case RollInterval.Week: return from.Date.AddDays(7);
                case RollInterval.Month: return new DateTime(from.Year, from.Month, 1).AddMonths(1);
                case RollInterval.Year: return new DateTime(from.Year + 1, 1, 1);
                default: return from.Date.AddDays(1);
            }
        }
    }
}
