/*
 * Runs RunJobService end to end against loopback FTP and SMTP servers. It writes backup.config and
 * smtp.config next to the test binaries, with the Nightly template job due one minute ahead. Jobs
 * added around it cover an unparsable start time, a disabled job, a job that sleeps 60 seconds and
 * a job after it. The test waits until the last job's marker file appears, stops the service and
 * checks the result flag, the order of log lines, the zip file, the mail received by SMTP and that
 * the disabled job never ran.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using fensarex.Backup.Interfaces;
using fensarex.Backup.Objects;
using Xunit;

namespace fensarex.Backup.Tests
{
    public class RunJobServiceTests
    {
        [Fact]
        public void DueJobRunsItsStepsLogsAndMailsTheResult()
        {
            string folder = ObjectsTests.TempFolder();
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(folder, "backups"));
            // a.txt is the file the Zip step adds with delete="true".
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllBytes(Path.Combine(folder, "Shop.mdf"), new byte[] { 7 });
            string marker = Path.Combine(folder, "disabled-ran");
            string script = JobTests.Script(folder, "mark.sh", "touch " + marker);
            string lateMarker = Path.Combine(folder, "late-ran");

            using (LoopbackServer ftp = LoopbackServer.Ftp(folder))
            using (LoopbackServer smtp = LoopbackServer.Smtp())
            {
                // Within the last five seconds of a minute it waits six seconds; at 10:15:57 that
                // gives 10:16:03, and startAt becomes 10:17.
                if (DateTime.Now.Second > 55)
                {
                    Thread.Sleep(6000);
                }

                // HH:mm gives the same 24-hour form as the template's "02:30", which is replaced
                // on the next line.
                string startAt = DateTime.Now.AddMinutes(1).ToString("HH:mm");
                string xml = string.Format(ObjectsTests.OneJobOfEveryKind, folder, ftp.Port).Replace("02:30", startAt);
                // a start time that cannot be parsed stops no other job; a job after one that runs past the minute still runs
                xml = xml.Substring(xml.IndexOf("<backupConfiguration>")).Replace("</configuration>", string.Empty)
                    .Replace("<backupJobs>", "<backupJobs><add name=\"Unparsable\" startJobAt=\"half past\" />")
                    .Replace("</backupJobs>", string.Format("<add name=\"Disabled\" enabled=\"false\" startJobAt=\"{0}\"><runProcessJobs><add name=\"mark\" fileName=\"{1}\" /></runProcessJobs></add>" +
                        "<add name=\"Slow\" startJobAt=\"{0}\"><runProcessJobs><add name=\"sleep\" fileName=\"/bin/sleep\" arguments=\"60\" /></runProcessJobs></add>" +
                        "<add name=\"Late\" startJobAt=\"{0}\"><runProcessJobs><add name=\"mark\" fileName=\"{2}\" /></runProcessJobs></add></backupJobs>", startAt, script, JobTests.Script(folder, "late.sh", "touch " + lateMarker)));
                File.WriteAllText(Path.Combine(bin, "backup.config"), xml);
                File.WriteAllText(Path.Combine(bin, "smtp.config"), string.Format("<smtp from=\"backup@example.com\"><network host=\"127.0.0.1\" port=\"{0}\" /></smtp>", smtp.Port));
                // Makes the next read of these sections load the newly written files.
                ConfigurationManager.RefreshSection("backupConfiguration");
                ConfigurationManager.RefreshSection("system.net/mailSettings/smtp");

                RunJobService service = new RunJobService();
                BackupJobElement job = BackupConfiguration.Settings.BackupJobsCollection["Nightly"];
                // Waits up to 150 seconds, at least long enough for the 60-second Slow job and
                // then Late, and stops as soon as Late's marker exists.
                for (int i = 0; i < 150 && !File.Exists(lateMarker); i++)
                {
                    Thread.Sleep(1000);
                }

                service.Stop();
                Assert.True(job.Successfull);
                // With startAt "10:17" the log name ends in "_1017.log", after today's date as
                // yyyyMMdd.
                string log = HelperTests.Read(Path.Combine(bin, "log", string.Format("BackupJob_Nightly_{0:yyyyMMdd}_{1}.log", DateTime.Now, startAt.Replace(":", ""))));
                // (?s) lets . match line breaks, so the four steps must appear in this order
                // anywhere in the log.
                Assert.Matches("(?s)db backup job for database 'Shop' completed.*run process job 'Dump' completed.*run zip job 'Zip' completed.*run ftp job 'Ftp' completed", log);
                Assert.True(File.Exists(Path.Combine(folder, "backups", DateTime.Now.ToString("yyyyMMdd") + ".zip")));
                Assert.Contains("Subject: BackupJob 'Nightly' on host '" + Environment.MachineName + "' completed successfully", smtp.Output.ToString());
                Assert.Contains("To: admin@example.com", smtp.Output.ToString());
                // The disabled job was due at the same minute, yet its marker must not exist.
                Assert.False(File.Exists(marker));
                Assert.True(File.Exists(lateMarker));
            }
        }
    }
}
