/*
 * Checks the Logging class and the extension methods of fensarex.Backup.Helper against the test
 * run's logging configuration, which writes to log/tests.log under the binaries folder. Logging
 * keeps a current file path shared by every caller, and tests in several classes write and read
 * that same file. For that reason the assembly attribute turns off parallel test runs for the
 * whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using fensarex.Backup.Helper;
using fensarex.Backup.Helper.Extensions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace fensarex.Backup.Tests
{
    public class HelperTests
    {
        internal static string Read(string path)
        {
            // The rolling listener keeps the log open for append and shares it with ReadWrite and
            // Delete. A reader has to allow the same sharing, or opening the file fails.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
            {
                return reader.ReadToEnd();
            }
        }

        private static string configuredLog
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "tests.log"); }
        }

        [Fact]
        public void WriteLandsFormattedInTheConfiguredFile()
        {
            // The configured path stays relative, as written; LogPath is its folder part.
            Assert.Equal("log/tests.log", Logging.LogFilePath);
            Assert.Equal("log", Logging.LogPath);

            // A fresh id per run keeps earlier runs, whose lines stay in the log, from matching.
            string run = Guid.NewGuid().ToString("N");
            Logging.WriteWarning("disk {0} is {1}", "D", run);
            // Braces in a message given without arguments must not be read as format items.
            Logging.WriteError("plain {braces} " + run);

            // the log may roll between the two writes
            string log = string.Concat(Directory.GetFiles(Path.GetDirectoryName(configuredLog), "tests*.log").Select(Read));
            Assert.Matches(@"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d \[Warning\] WARNING: disk D is " + run, log);
            Assert.Contains("[Error] ERROR: plain {braces} " + run, log);
        }

        [Fact]
        public void LogFilePathRoutesWritesAndEmptyRoutesBack()
        {
            string jobLog = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "job.log");
            string nextJobLog = Path.Combine(Path.GetDirectoryName(jobLog), "next.log");
            try
            {
                // An absolute path sends the following writes to that file; setting a second path
                // moves writes away from the first one.
                Logging.LogFilePath = jobLog;
                Logging.WriteInformation("to the job {0}", 1);
                Assert.Equal(jobLog, Logging.LogFilePath);
                Assert.Equal(Path.GetDirectoryName(jobLog), Logging.LogPath);
                Logging.LogFilePath = nextJobLog;
                Logging.WriteInformation("to the next job");
            }
            finally
            {
                // An empty path returns writes to the configured log. It is set in finally so a
                // failure cannot leave later tests writing to the temp file.
                Logging.LogFilePath = string.Empty;
            }

            Logging.WriteInformation("back to the main log");
            Assert.Contains("[Information] to the job 1", Read(jobLog));
            Assert.DoesNotContain("back to the main log", Read(jobLog));
            Assert.DoesNotContain("to the next job", Read(jobLog));
            Assert.Contains("to the next job", Read(nextJobLog));
            Assert.Contains("INFORMATION: back to the main log", Read(configuredLog));
        }

        [Fact]
        public void RollBySizeMakesADatedFile()
        {
            // Sixty lines of well over 80 characters each add up to several kilobytes, more than
            // the 4096-byte bound checked below, so the log rolls by size at least once.
            for (int i = 0; i < 60; i++)
            {
                Logging.WriteVerbose("filling the log with line {0} {1}", i, new string('x', 80));
            }

            // The roll name is the stem, a dot, the timestamp, then ".1" from the Increment
            // numbering, then the extension: for example tests.<date>.1.log.
            string rolled = string.Format("tests.{0:yyyy-MM-dd}.1.log", DateTime.Now);
            Assert.Contains(rolled, Directory.GetFiles(Path.GetDirectoryName(configuredLog)).Select(Path.GetFileName));
            // A roll happens before any write that would pass the size limit, so the live file
            // never grows past it.
            Assert.True(new FileInfo(configuredLog).Length <= 4096);
        }

        [Fact]
        public void ToAutoSizeBoundsAreStrict()
        {
            // The bounds are strict: exactly 1024 stays in bytes, and only values above it move up
            // a unit. The same holds for 1048576, which still shows as 1024.00 KB.
            Assert.Equal("1024 Bytes", 1024L.ToAutoSize());
            Assert.Equal((1025 / 1024.0).ToString("0.00 KB"), 1025L.ToAutoSize());
            Assert.Equal(1024.0.ToString("0.00 KB"), 1048576L.ToAutoSize());
            // 1610612736 is 1.5 × 1024³, and 2 × 1024⁴ is 2 TB; the expected texts come from
            // ToString, so the current culture's decimal separator is used on both sides.
            Assert.Equal(1.5.ToString("0.00 GB"), 1610612736L.ToAutoSize());
            Assert.Equal(2.0.ToString("0.00 TB"), (2 * 1099511627776L).ToAutoSize());
        }

        [Fact]
        public void GetAllMessagesChainsOutermostFirst()
        {
            var ex = new Exception("Outer", new Exception("Middle", new Exception("Inner")));
            // Messages run from the outermost exception inward, joined by a newline and "->"; a
            // lone exception gives only its own message.
            Assert.Equal("Outer\n->Middle\n->Inner", ex.GetAllMessages());
            Assert.Equal("Alone", new Exception("Alone").GetAllMessages());
        }

        [Fact]
        public void ReplaceTokensFillsServerDateAndTime()
        {
            string replaced = @"C:\{ServerName}_{Date}_{Time}.zip".ReplaceTokens();
            // Doubled braces keep {4} as a regex count inside string.Format; the time token gives
            // four digits.
            Assert.Matches(string.Format(@"^C:\\{0}_{1:yyyyMMdd}_\d{{4}}\.zip$", Environment.MachineName, DateTime.Now), replaced);
        }

        [Fact]
        public void IsValidEmailAddressRule()
        {
            // Surrounding spaces are accepted.
            Assert.True(" admin@example.com ".IsValidEmailAddress());
            Assert.True("first.last-x@mail.example.co.uk".IsValidEmailAddress());
            Assert.False("admin@example".IsValidEmailAddress());
            // Two addresses in one string are rejected.
            Assert.False("a@b.de, c@d.de".IsValidEmailAddress());
            // A null string throws NullReferenceException rather than returning false.
            Assert.Throws<NullReferenceException>(() => ((string)null).IsValidEmailAddress());
        }
    }
}
