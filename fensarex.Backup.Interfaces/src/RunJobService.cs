/*
 * Runs configured backup jobs once a day at their scheduled hour and minute. The constructor loads
 * the job configuration, logs each job, and starts a one-shot timer set to just after the next
 * full minute. On each tick, checkAndExecuteJobs runs every enabled job due in that minute:
 * database backups, process runs, zip jobs and FTP jobs in that order. It then mails a result and
 * re-arms the timer through syncJobTimer. Stop sets a flag that keeps syncJobTimer from re-arming,
 * so no further checks are scheduled.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Timers;
using fensarex.Backup.Helper;
using fensarex.Backup.Helper.Extensions;
using fensarex.Backup.Objects;

namespace fensarex.Backup.Interfaces
{
  public class RunJobService
  {
    /// <summary>
    /// Stays null when loading the configuration throws. checkAndExecuteJobs then returns before
    /// re-arming, so the timer fires only once.
    /// </summary>
    private readonly BackupJobSection jobConfig;
    private readonly Timer jobTimer;
    /// <summary>
    /// Set by Stop and never cleared; syncJobTimer reads it to decide whether to restart the timer.
    /// </summary>
    private bool parentIsStopping = false;

    public RunJobService()
    {
      try
      {
        jobConfig = BackupConfiguration.Settings.BackupJobsCollection;
      }
      catch (Exception eX)
      {
        Logging.WriteError("while loading configuration: {0}\n{1}", eX.Message, eX.StackTrace);
      }

      if (jobConfig != null)
      {
        foreach (BackupJobElement backupJob in jobConfig)
          Logging.WriteInformation("found {0} backupjob '{1}' which is scheduled on {2}", backupJob.Enabled ? "enabled" : "disabled", backupJob.Name, backupJob.StartJobAt);
      }

      // AutoReset is false, so each tick fires once and is re-armed only after all due jobs
      // finish. A long job therefore cannot cause overlapping checks.
      jobTimer = new Timer(syncedToFullMinuteInterval) { AutoReset = false };
      jobTimer.Elapsed += jobTimerElapsed;
      jobTimer.Start();
    }

    private static double syncedToFullMinuteInterval
    {
      get
      {
        DateTime dt = DateTime.Now;
        TimeSpan ts = dt.TimeOfDay;
        // Example: at 10:15:20.500, TotalMinutes 615.34 rounds up to 616, giving 10:16:00. That is
        // 39,500 ms away, plus 100 gives 39,600. The extra 100 ms makes the check's DateTime.Now
        // land inside the new minute. Exactly on a minute boundary, the interval is just 100 ms.
        return Math.Ceiling(TimeSpan.FromMinutes(Math.Ceiling(ts.TotalMinutes)).Subtract(dt.TimeOfDay).TotalMilliseconds + 100);
      }
    }

    public void Stop()
    {
      Logging.WriteVerbose("Attempting to stop jobs");
      // The flag is set before stopping the timer so that a tick already running skips re-arming.
      // A job in progress is not interrupted.
      parentIsStopping = true;
      jobTimer.Stop();
    }

    /// <summary>
    /// A false result is turned into an exception so both kinds of failure reach one catch. With
    /// ContinueOnError the failure is logged and the next database is tried. Otherwise the wrapped
    /// exception ends this backup job, and checkAndExecuteJobs skips its remaining steps.
    /// </summary>
    private static void executeBackupJobs(BackupJobElement backupJob)
    {
      string jobOutput;
      foreach (DBBackupElement dbBackupJob in backupJob.DBBackupJobsCollection)
      {
        try
        {
          jobOutput = string.Empty;
          if (DBBackupJob.RunJob(dbBackupJob, out jobOutput))
            Logging.WriteInformation("db backup job for database '{0}' completed successfully", dbBackupJob.DatabaseName);
          else
            throw new ApplicationException("Error while executing db backupjob");
        }
        catch (Exception eX)
        {
          if (backupJob.ContinueOnError)
            Logging.WriteError("while running db backup job '{0}': {1}\n{2}", dbBackupJob.Name, eX.Message, eX.StackTrace);
          else
            throw new ApplicationException(string.Format("Error while running db backup job '{0}': {1}\n{2}", dbBackupJob.Name, eX.Message, eX.StackTrace));
        }
      }
    }

    private static void executeFTPJobs(BackupJobElement backupJob)
    {
      foreach (FTPJobElement ftpJob in backupJob.FTPJobsCollection)
      {
        try
        {
          if (FTPJob.RunJob(ftpJob))
            Logging.WriteInformation("run ftp job '{0}' completed successfully", ftpJob.Name);
          else
            throw new ApplicationException("Error while executing ftpJob");
        }
        catch (Exception eX)
        {
          if (backupJob.ContinueOnError)
            Logging.WriteError("while running ftp job '{0}': {1}\n{2}", ftpJob.Name, eX.Message, eX.StackTrace);
          else
            throw new ApplicationException(string.Format("Error while running ftp job '{0}': {1}\n{2}", ftpJob.Name, eX.Message, eX.StackTrace));
        }
      }
    }

    /// <summary>
    /// Same pattern as the database step: a false result or exception is logged under
    /// ContinueOnError, otherwise rethrown wrapped.
    /// </summary>
    private static void executeRunProcessJobs(BackupJobElement backupJob)
    {
      foreach (RunProcessElement processJob in backupJob.RunProcessJobsCollection)
      {
        try
        {
          if (RunProcessJob.RunJob(processJob))
            Logging.WriteInformation("run process job '{0}' completed successfully", processJob.Name);
          else
            throw new ApplicationException("Error while executing runProcess");
        }
        catch (Exception eX)
        {
          if (backupJob.ContinueOnError)
            Logging.WriteError("while running run process job '{0}': {1}\n{2}", processJob.Name, eX.Message, eX.StackTrace);
          else
            throw new ApplicationException(string.Format("Error while running run process job '{0}': {1}\n{2}", processJob.Name, eX.Message, eX.StackTrace));
        }
      }
    }

    /// <summary>
    /// Runs after process jobs and before FTP jobs, in configuration order.
    /// </summary>
    private static void executeZipJobs(BackupJobElement backupJob)
    {
      foreach (ZipJobElement zipJob in backupJob.ZipJobsCollection)
      {
        try
        {
          if (ZipJob.RunJob(zipJob))
            Logging.WriteInformation("run zip job '{0}' completed successfully", zipJob.Name);
          else
            throw new ApplicationException("Error while executing zipJob");
        }
        catch (Exception eX)
        {
          if (backupJob.ContinueOnError)
            Logging.WriteError("while running zip job '{0}': {1}\n{2}", zipJob.Name, eX.Message, eX.StackTrace);
          else
            throw new ApplicationException(string.Format("Error while running zip job '{0}': {1}\n{2}", zipJob.Name, eX.Message, eX.StackTrace));
        }
      }
    }

    /// <summary>
    /// Runs only for a non-blank, valid address. Every failure is logged rather than thrown, so the
    /// scheduler keeps running.
    /// </summary>
    private static void sendResultMail(BackupJobElement backupJob)
    {
      if (!string.IsNullOrWhiteSpace(backupJob.SendResultMailTo) && backupJob.SendResultMailTo.IsValidEmailAddress())
      {
        try
        {
          // The sender comes from the mail settings in the application configuration. Disposing
          // the message also closes its attachments' streams.
          using (SmtpClient smtpClient = new SmtpClient())
          using (MailMessage mMsg = new MailMessage(((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).From, backupJob.SendResultMailTo.Trim()))
          {
            Logging.WriteVerbose("Sending job result mail from '{0}' to '{1}'", mMsg.From, mMsg.To);

            // Successfull, TimeStart and TimeEnd are set by checkAndExecuteJobs before this method
            // is called.
            mMsg.Subject = string.Format("BackupJob '{0}' on host '{1}' {2}", backupJob.Name, Environment.MachineName, backupJob.Successfull ? "completed successfully" : "failed");
            // TimeStart and TimeEnd hold absolute tick counts wrapped in TimeSpan; new
            // DateTime(ticks) turns them back into timestamps.
            mMsg.Body = string.Format("BackupJob '{0}' on host '{1}' {2}\n\nStarted on: {3}\nEnded on: {4}",
                                      backupJob.Name, Environment.MachineName, backupJob.Successfull ? "completed successfully" : "failed", new DateTime(backupJob.TimeStart.Ticks), new DateTime(backupJob.TimeEnd.Ticks));

            if (backupJob.AttachLogFile && !string.IsNullOrWhiteSpace(backupJob.LogFilePath))
            {
              Logging.WriteInformation("Trying to attach {0}", backupJob.LogFilePath);
              if (File.Exists(backupJob.LogFilePath))
              {
                try
                {
                  // FileShare.ReadWrite lets the file open even if the logger still holds it for
                  // writing.
                  FileStream fileStream = new FileStream(backupJob.LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                  mMsg.Attachments.Add(new Attachment(fileStream, Path.GetFileName(backupJob.LogFilePath)));
                }
                catch (Exception eX)
                {
                  // Only an information entry is written, and the mail is still sent without the
                  // attachment.
                  Logging.WriteInformation("Failed to attach logfile '{0}': {1}\n{2}", backupJob.LogFilePath, eX.Message, eX.StackTrace);
                }
              }
            }
            smtpClient.Send(mMsg);
          }
        }
        catch (Exception eX)
        {
          Logging.WriteError("while sending email to '{0}': {1}\n{2}", backupJob.SendResultMailTo, eX.Message, eX.StackTrace);
        }
      }
    }

    /// <summary>
    /// Called on each tick; compares every enabled job against one fixed check time and re-arms the
    /// timer at the end.
    /// </summary>
    private void checkAndExecuteJobs()
    {
      if (jobConfig == null)
        return;

      Logging.WriteInformation("Checking for jobs");
      string baseDirectory;
      DateTime dtJobStartTime;
      // Every job is compared with the time of this check, so jobs that share a start minute all
      // run even when an earlier one ends after that minute.
      DateTime checkTime = DateTime.Now;

      foreach (BackupJobElement backupJob in jobConfig)
      {
        if (backupJob.Enabled)
        {
          // Reset for every enabled job on every check, including jobs that are not due.
          backupJob.Successfull = false;
          // Only hour and minute are compared, so a job runs once per day, and only if a check
          // happens inside its configured minute. A job whose StartJobAt cannot be parsed never
          // runs, and the other jobs are still checked.
          if (DateTime.TryParse(backupJob.StartJobAt, out dtJobStartTime) && dtJobStartTime.Hour == checkTime.Hour && dtJobStartTime.Minute == checkTime.Minute)
          {
            jobTimer.Stop();

            Logging.WriteInformation("Found job '{0}' which starts on '{1}'", backupJob.Name, backupJob.StartJobAt);

            try
            {
              if (backupJob.AttachLogFile)
              {
                // The per-job log sits under the executable's folder; the command line does not
                // name it under mono-service.
                baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // Example: job Nightly at 02:30 gives BackupJob_Nightly_<yyyyMMdd>_0230.log inside
                // Logging.LogPath.
                backupJob.LogFilePath = Path.Combine(baseDirectory, Logging.LogPath, string.Format("BackupJob_{0}_{1}_{2}.log", backupJob.Name, DateTime.Now.ToString("yyyyMMdd"), backupJob.StartJobAt.Replace(":", string.Empty)));
                Logging.WriteInformation("Switching logfile to '{0}'", backupJob.LogFilePath);
                // Log writes from here on go to the per-job file until the path is cleared after
                // the job.
                Logging.LogFilePath = backupJob.LogFilePath;
              }

              backupJob.TimeStart = new TimeSpan(DateTime.Now.Ticks);
              // A non-continuing failure in any step skips all later steps for this job.
              executeBackupJobs(backupJob);
              executeRunProcessJobs(backupJob);
              executeZipJobs(backupJob);
              executeFTPJobs(backupJob);
              // Reached only when all four steps return. Failures logged under ContinueOnError
              // still count as success.
              backupJob.Successfull = true;
              backupJob.TimeEnd = new TimeSpan(DateTime.Now.Ticks);
              Logging.WriteInformation("Job '{0}' completed in {1} seconds!", backupJob.Name, backupJob.TimeForExecution);
            }
            catch (Exception eX)
            {
              Logging.WriteError("Backup job failed: {0}\n{1}", eX.Message, eX.StackTrace);
              backupJob.Successfull = false;
              // TimeEnd is recorded on failure too, so the result mail always has both times.
              backupJob.TimeEnd = new TimeSpan(DateTime.Now.Ticks);
            }

            //switch back to original logfile
            Logging.LogFilePath = string.Empty;
            // Runs after the log was switched back, so its own log lines go to the default log
            // while the per-job file is attached.
            sendResultMail(backupJob);
            Logging.WriteInformation("Finished job '{0}' see '{1}' for details", backupJob.Name, backupJob.LogFilePath);
          }
        }
      }

      // Re-armed only after every due job finishes. If jobs run past later minutes, checks for
      // those minutes never happen, and jobs scheduled in them do not run that day.
      syncJobTimer();
    }

    /// <summary>
    /// Elapsed is raised on a thread-pool thread, so jobs run off the caller's thread.
    /// </summary>
    private void jobTimerElapsed(object sender, ElapsedEventArgs e)
    {
      checkAndExecuteJobs();
    }

    private void syncJobTimer()
    {
      if (parentIsStopping)
        return;

      // Stopping first means the interval change and restart take effect from now, even if the
      // timer was running.
      if (jobTimer.Enabled)
        jobTimer.Stop();

      // Re-computed from the current time, so drift from long jobs is corrected back to the next
      // minute boundary.
      jobTimer.Interval = syncedToFullMinuteInterval;
      jobTimer.Start();
    }
  }
}
